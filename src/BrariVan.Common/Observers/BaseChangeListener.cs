/*
 * Tracks property changes along a chain of INotifyPropertyChanged objects as a tree of listeners.
 * Each listener hooks one object through PropertyChangedHolder; when its watched property changes,
 * it reads the new value with Getter and re-hooks its descendants to the new objects. Then, unless
 * suspended, it pushes a numbered PropertyChange to the observers of every descendant and to its
 * own. Suspension counts propagate upward, so suspending a child also silences its ancestors.
 * Children join their parent in the constructor and must be disposed before it, and disposing a
 * listener unhooks the events of its whole tree from the root down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using BrariVan.Common.Helpers;
using BrariVan.Common.Properties;

namespace BrariVan.Common.Observers
{
    internal abstract class BaseChangeListener : IPropertyObservable
    {
        private readonly string _propertyName;
        private readonly PropertyChangedHolder _propertyChangedHolder;
        private readonly List<BaseChangeListener> _children = new List<BaseChangeListener>();
        /// <summary>
        /// Lazy so a listener nobody observes allocates no set; the Lazy instance itself serves as
        /// the lock for the set.
        /// </summary>
        private readonly Lazy<HashSet<IObserver<PropertyChange>>> _observers = new Lazy<HashSet<IObserver<PropertyChange>>>(() => new HashSet<IObserver<PropertyChange>>());

        /// <summary>
        /// Nonzero while any Suspender on this listener or on one of its descendants is still
        /// undisposed.
        /// </summary>
        private long _suspendCounter;
        /// <summary>
        /// Incremented for each raised change, so the first change carries id 1.
        /// </summary>
        private int _changeId;
        /// <summary>
        /// The object that last raised a matching change, together with the value Getter read from
        /// it.
        /// </summary>
        private OwnedValue _selfValue;

        /// <summary>
        /// A listener with a null parent is a root; a non-null parentObjectValue is hooked
        /// immediately so changes are seen before any observer subscribes.
        /// </summary>
        protected BaseChangeListener(BaseChangeListener parent, INotifyPropertyChanged parentObjectValue, Func<INotifyPropertyChanged, object> getter, string propertyName)
        {
            Guard.ArgumentIsNotNull(getter, nameof(getter));

            _propertyName = propertyName;
            Parent = parent;
            Getter = getter;

            _propertyChangedHolder = new PropertyChangedHolder(this);
            if (parentObjectValue != null)
            {
                _propertyChangedHolder.Subscribe(parentObjectValue);
            }

            if (parent == null)
            {
                return;
            }

            parent.AddChild(this);
        }

        public INotifyPropertyChanged Target => _propertyChangedHolder.Target;

        protected string PropertyName
        {
            [DebuggerStepThrough]
            get { return _propertyName; }
        }

        protected bool IsSuspended
        {
            [DebuggerStepThrough]
            get { return _suspendCounter != 0; }
        }

        protected Func<INotifyPropertyChanged, object> Getter { get; private set; }

        protected OwnedValue SelfValue => _selfValue;

        private BaseChangeListener Parent { get; set; }

        private bool IsDisposed { get; set; }

        /// <summary>
        /// Observers live in a set, so adding the same observer twice keeps a single entry, and
        /// disposing either returned subscriber removes it.
        /// </summary>
        public IDisposable Subscribe(IObserver<PropertyChange> observer)
        {
            lock (_observers)
            {
                _observers.Value.Add(observer);
            }

            return new Subscriber(this, observer);
        }

        public IDisposable Suspend()
        {
            return new Suspender(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaiseChangeCallbackInTree(PropertyChange change)
        {
            foreach (var child in _children)
            {
                child.RaiseChangeCallbackInTree(change);
            }

            IObserver<PropertyChange>[] snapshot;
            lock (_observers)
            {
                snapshot = _observers.Value.ToArray();
            }

            // ReSharper disable once ForCanBeConvertedToForeach : It is too important to know which subscriber caused an exception.
            for (var index = 0; index < snapshot.Length; index++)
            {
                snapshot[index].OnNext(change);
            }
        }

        /// <summary>
        /// IsDisposed is set in the finally block, so a second Dispose returns at once even if the
        /// first one threw from the guard or an observer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            try
            {
                if (disposing)
                {
                    Guard.AreEqual(_children.Count, 0, () => Resources.InstanceCannotBeDisposed);
                    // Unsubscribing from the root detaches every listener in the tree, not only
                    // this branch.
                    GetRoot().Unsubscribe(true);
                    lock (_observers)
                    {
                        if (_observers.IsValueCreated)
                        {
                            // Iterates over a copy because the lock is reentrant, so an
                            // OnCompleted handler that disposes its subscriber on the same thread
                            // would otherwise modify the set mid-loop.
                            foreach (var subscriber in _observers.Value.ToList())
                            {
                                subscriber.OnCompleted();
                            }

                            _observers.Value.Clear();
                        }
                    }

                    Parent?._children.Remove(this);
                }
            }
            finally
            {
                IsDisposed = true;
            }
        }

        /// <summary>
        /// With applyToCurrent false this listener keeps its own hook while all descendants are
        /// unhooked, which is what a value refresh needs.
        /// </summary>
        protected virtual void Unsubscribe(bool applyToCurrent)
        {
            foreach (var child in _children)
            {
                child.Unsubscribe(true);
            }

            if (applyToCurrent)
            {
                _propertyChangedHolder.Unsubscribe();
            }
        }

        /// <summary>
        /// Hands each child this listener's value as the new owner, paired with what the child's
        /// getter reads from it, and the child recurses. For example, when a.B is replaced, the
        /// child watching B's properties hooks the new B and reads from it.
        /// </summary>
        protected virtual void Subscribe(bool applyToCurrent, OwnedValue selfValue)
        {
            if (applyToCurrent)
            {
                _selfValue = selfValue;
                if (selfValue.Owner != null)
                {
                    _propertyChangedHolder.Subscribe(selfValue.Owner);
                }
            }

            foreach (var child in _children)
            {
                // A null value gives children a null owner, so they hook nothing; ChangeListener's
                // getters return null or default for a null owner.
                var value = (INotifyPropertyChanged)selfValue.Value;
                child.Subscribe(true, new OwnedValue(value, child.Getter(value)));
            }
        }

        private void AddSuspender()
        {
            // Counts are raised from this listener up to the root, so every ancestor sees the
            // suspension.
            Interlocked.Increment(ref _suspendCounter);

            if (Parent != null)
            {
                Parent.AddSuspender();
            }
        }

        private void RemoveSuspender()
        {
            // Decrements in the reverse order of AddSuspender, root first and this listener last.
            if (Parent != null)
            {
                Parent.RemoveSuspender();
            }

            Interlocked.Decrement(ref _suspendCounter);
        }

        private void AddChild(BaseChangeListener newChild)
        {
            Guard.ArgumentIsNotNull(newChild, nameof(newChild));

            _children.Add(newChild);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PropertyChanged(INotifyPropertyChanged owner, string changedPropertyName)
        {
            // A null watched name accepts every property; a null or empty changed name is the
            // INotifyPropertyChanged signal that all properties changed.
            if (_propertyName == null || string.IsNullOrEmpty(changedPropertyName) || changedPropertyName == _propertyName)
            {
                // The value is refreshed and the tree re-hooked even while suspended, so later
                // changes are tracked on the current objects; only the notification is skipped.
                _selfValue = new OwnedValue(owner, Getter(owner));
                Unsubscribe(false);
                Subscribe(false, SelfValue);
            }
            else
            {
                return;
            }

            if (IsSuspended)
            {
                return;
            }

            // Interlocked keeps change ids unique when events arrive on several threads.
            RaiseChangeCallbackInTree(new PropertyChange(Interlocked.Increment(ref _changeId), changedPropertyName));
        }

        private BaseChangeListener GetRoot()
        {
            if (Parent != null)
            {
                return Parent.GetRoot();
            }

            return this;
        }

        private void RemoveObserver(IObserver<PropertyChange> observer)
        {
            lock (_observers)
            {
                _observers.Value.Remove(observer);
            }
        }

        /// <summary>
        /// Static on this non-generic class, so a single cache is shared by every listener of every
        /// element type.
        /// </summary>
        protected static readonly AccessorCache AccessorCache = new AccessorCache();

        /// <summary>
        /// Pairs an object with the value read from it, so a child knows both what to hook and what
        /// to pass on to its own children.
        /// </summary>
        protected struct OwnedValue
        {
            public OwnedValue(INotifyPropertyChanged owner, object value)
                : this()
            {
                Owner = owner;
                Value = value;
            }

            public INotifyPropertyChanged Owner { get; private set; }

            public object Value { get; private set; }
        }

        /// <summary>
        /// Increments the counts on construction and decrements them at most once, however often
        /// Dispose is called.
        /// </summary>
        private class Suspender : IDisposable
        {
            private readonly BaseChangeListener _changeListener;

            public Suspender(BaseChangeListener changeListener)
            {
                Guard.ArgumentIsNotNull(changeListener, nameof(changeListener));

                _changeListener = changeListener;
                changeListener.AddSuspender();
            }

            private bool IsDisposed { get; set; }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void Dispose(bool isDisposing)
            {
                try
                {
                    if (!IsDisposed & isDisposing)
                    {
                        _changeListener.RemoveSuspender();
                    }
                }
                finally
                {
                    IsDisposed = true;
                }
            }
        }

        /// <summary>
        /// Holds the listener only weakly, so an event subscription on a long-lived object does not
        /// keep the listener alive; the first event after collection unhooks the handler.
        /// </summary>
        private class PropertyChangedHolder
        {
            private readonly WeakReference _owner;
            private INotifyPropertyChanged _target;

            public PropertyChangedHolder(BaseChangeListener owner)
            {
                _owner = new WeakReference(owner);
            }

            public INotifyPropertyChanged Target => _target;

            /// <summary>
            /// Unhooks any previous target first, so a holder is attached to at most one object at
            /// a time.
            /// </summary>
            public void Subscribe(INotifyPropertyChanged notifyPropertyChanged)
            {
                Unsubscribe();

                _target = notifyPropertyChanged;
                notifyPropertyChanged.PropertyChanged += PropertyChanged;
            }

            public void Unsubscribe()
            {
                var target = _target;
                if (target == null)
                {
                    return;
                }

                target.PropertyChanged -= PropertyChanged;
                _target = null;
            }

            private void PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (_owner.Target is BaseChangeListener changeListener)
                {
                    changeListener.PropertyChanged((INotifyPropertyChanged)sender, e.PropertyName);
                }
                else
                {
                    Unsubscribe();
                }
            }
        }

        /// <summary>
        /// Disposal only removes the observer; unlike disposing the listener, it does not call
        /// OnCompleted, and a repeated disposal leaves the set unchanged.
        /// </summary>
        private class Subscriber : IDisposable
        {
            private readonly BaseChangeListener _notificationListener;
            private readonly IObserver<PropertyChange> _observer;

            public Subscriber(BaseChangeListener notificationListener, IObserver<PropertyChange> observer)
            {
                Guard.ArgumentIsNotNull(notificationListener, nameof(notificationListener));
                Guard.ArgumentIsNotNull(observer, nameof(observer));

                _notificationListener = notificationListener;
                _observer = observer;
            }

            public void Dispose()
            {
                _notificationListener.RemoveObserver(_observer);
            }
        }
    }
}
