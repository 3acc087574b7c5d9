// Stand-in for the Microsoft.Xaml.Behaviors library: IAttachedObject and the collections that attach
// their items (behaviors, trigger actions) to the object the collection is attached to.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> snapshot = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            if (associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another object.");
            associatedObject = dependencyObject;
            foreach (T item in this)
                item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (T item in this)
                item.Detach();
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (T item in snapshot)
                    if (associatedObject != null) item.Detach();
                snapshot.Clear();
                foreach (T item in this)
                    Added(item);
                return;
            }
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                {
                    if (associatedObject != null) item.Detach();
                    snapshot.Remove(item);
                }
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                    Added(item);
        }

        private void Added(T item)
        {
            if (snapshot.Contains(item))
                throw new InvalidOperationException("An item cannot be added to the collection twice.");
            snapshot.Add(item);
            if (associatedObject != null)
                item.Attach(associatedObject);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }
}
