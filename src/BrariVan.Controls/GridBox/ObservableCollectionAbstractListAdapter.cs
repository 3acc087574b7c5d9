/*
 * Turns an observable list's change notifications into streams of AbstractListChangeEvent values
 * that observers of the base ListAbstractListAdapter can consume. The constructor shares one
 * subscription to CollectionChanged and splits it by action into five published streams, one each
 * for add, remove, replace, move and reset. Each stream maps the event arguments to per-item
 * change records. All six streams are connected before the constructor returns, so events raised
 * from then on are translated even before anyone subscribes. Subscribe joins an observer to all
 * five streams and to the base, and Dispose tears down the connections before disposing the base.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Threading;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Holds the five action-specific hot streams and the single disposable that owns their
    /// connections plus the adapter's own subscription.
    /// </summary>
    internal class ObservableCollectionAbstractListAdapter<T> : ListAbstractListAdapter<T>
    {
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _newItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _removeItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _replaceItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _moveItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _resetItems;
        private readonly IDisposable _subscription;

        /// <summary>
        /// ObservableCollection is both the list and its change source, so the same object fills
        /// both roles.
        /// </summary>
        public ObservableCollectionAbstractListAdapter(ObservableCollection<T> collection, Dispatcher uiDispatcher)
            : this(collection, collection, uiDispatcher)
        {
        }

        public ObservableCollectionAbstractListAdapter(IList<T> list, INotifyCollectionChanged notifyCollectionChanged, Dispatcher uiDispatcher)
            : base(list, uiDispatcher)
        {
            Guard.ArgumentIsNotNull(list, "list");
            Guard.ArgumentIsNotNull(notifyCollectionChanged, "notifyCollectionChanged");

            var composite = new CompositeDisposable();
            // Publish makes this hot, so the CollectionChanged handler is attached once on Connect
            // and shared by the five filtered streams instead of once per stream.
            var commonObservable = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    i => notifyCollectionChanged.CollectionChanged += i,
                    i => notifyCollectionChanged.CollectionChanged -= i)
                .Select(i => i.EventArgs)
                .Publish();

            // New items are reversed and all get the same NewStartingIndex; adding [a, b] at 3
            // yields insert b at 3, then insert a at 3, which leaves a at 3 and b at 4.
            _newItems = commonObservable
                .Where(e => e.Action == NotifyCollectionChangedAction.Add)
                .Select(e => new AbstractListChangeEvent<T>(e.NewItems.Cast<T>().Reverse().Select(value => AbstractListChangeItem<T>.CreateInsertEvent(e.NewStartingIndex, value)).ToArray()))
                .Publish();

            // Removed items are reversed and each one carries the shared OldStartingIndex.
            _removeItems = commonObservable
                .Where(e => e.Action == NotifyCollectionChangedAction.Remove)
                .Select(e => new AbstractListChangeEvent<T>(e.OldItems.Cast<T>().Reverse().Select(value => AbstractListChangeItem<T>.CreateRemoveEvent(e.OldStartingIndex, value)).ToArray()))
                .Publish();

            // Zip pairs new and old items by position and stops at the shorter list; each pair
            // records both starting indexes.
            _replaceItems = commonObservable
                .Where(e => e.Action == NotifyCollectionChangedAction.Replace)
                .Select(e => new
                {
                    e,
                    items = e.NewItems.Cast<T>().Zip(e.OldItems.Cast<T>(), (newValue, oldValue) => new {newValue, oldValue})
                })
                .Select(a => new AbstractListChangeEvent<T>(a.items.Select(value => AbstractListChangeItem<T>.CreateReplaceEvent(a.e.OldStartingIndex, value.oldValue, a.e.NewStartingIndex, value.newValue)).ToArray()))
                .Publish();

            // Built the same way as replace, but each pair becomes a move record from
            // OldStartingIndex to NewStartingIndex.
            _moveItems = commonObservable
                .Where(e => e.Action == NotifyCollectionChangedAction.Move)
                .Select(e => new
                {
                    e,
                    items = e.NewItems.Cast<T>().Zip(e.OldItems.Cast<T>(), (newValue, oldValue) => new {newValue, oldValue})
                })
                .Select(a => new AbstractListChangeEvent<T>(a.items.Select(value => AbstractListChangeItem<T>.CreateMoveEvent(a.e.OldStartingIndex, value.oldValue, a.e.NewStartingIndex, value.newValue)).ToArray()))
                .Publish();

            // A reset has no item lists, so one record is emitted carrying the whole current list.
            _resetItems = commonObservable
                .Where(e => e.Action == NotifyCollectionChangedAction.Reset)
                .Select(e => new AbstractListChangeEvent<T>(new[] {AbstractListChangeItem<T>.CreateResetEvent(list)}))
                .Publish();

            // The shared source is connected first, then each split stream, so every action has a
            // live pipeline once construction ends.
            composite.Add(commonObservable.Connect());
            composite.Add(_newItems.Connect());
            composite.Add(_removeItems.Connect());
            composite.Add(_replaceItems.Connect());
            composite.Add(_moveItems.Connect());
            composite.Add(_resetItems.Connect());
            // Subscribe reads the five stream fields, so this call must stay after they are
            // assigned.
            composite.Add(this.Subscribe(UpdateSubscriptions));

            _subscription = composite;
        }

        /// <summary>
        /// Returns one disposable that detaches the observer from all six sources together.
        /// </summary>
        public sealed override IDisposable Subscribe(IObserver<AbstractListChangeEvent<T>> observer)
        {
            var composite = new CompositeDisposable();
            composite.Add(_newItems.Subscribe(observer));
            composite.Add(_removeItems.Subscribe(observer));
            composite.Add(_replaceItems.Subscribe(observer));
            composite.Add(_moveItems.Subscribe(observer));
            composite.Add(_resetItems.Subscribe(observer));
            composite.Add(base.Subscribe(observer));
            return composite;
        }

        public override void Dispose()
        {
            // The finally block makes base.Dispose run even if tearing down the connections
            // throws.
            try
            {
                _subscription.Dispose();
            }
            finally
            {
                base.Dispose();
            }
        }
    }
}
