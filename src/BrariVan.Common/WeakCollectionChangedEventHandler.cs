/*
 * Subscribes to one collection's CollectionChanged without holding the real handler strongly, and
 * forwards each change to it while it is alive. With keepAlive, the target object is held weakly
 * and the delegate is rebuilt from its MethodInfo on each event. Otherwise, the delegate itself is
 * held weakly. Once the weak reference is empty, the next event unsubscribes from the collection.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;

namespace BrariVan.Common
{
    /// <summary>
    /// collection changed event handler with weak reference
    /// </summary>
    public class WeakCollectionChangedEventHandler
    {
        private readonly MethodInfo _method;
        /// <summary>
        /// The collection holds this delegate, which points at this wrapper rather than at the real
        /// handler. The same instance is needed to unsubscribe.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _delegatingHandler;
        private readonly WeakReference _targetReference;
        private readonly WeakReference _delegateHandler;
        private INotifyCollectionChanged _observedCollection;

        public WeakCollectionChangedEventHandler(NotifyCollectionChangedEventHandler handler, bool keepAlive)
        {
            if (keepAlive)
            {
                _targetReference = new WeakReference(handler.Target);
                _method = handler.Method;

                _delegatingHandler = OnCollectionChangedWithDynamicInvoke;
            }
            else
            {
                // Held weakly, so the subscription lasts only while some other code keeps this
                // delegate referenced.
                _delegateHandler = new WeakReference(handler);
                _delegatingHandler = OnCollectionChanged;
            }
        }

        public void Subscribe(INotifyCollectionChanged collection)
        {
            // Only one collection is observed at a time. Passing null just drops the current
            // subscription.
            UnsubscribeCollection();

            _observedCollection = collection;
            if (_observedCollection != null)
            {
                collection.CollectionChanged += _delegatingHandler;
            }
        }

        private void OnCollectionChangedWithDynamicInvoke(object sender, NotifyCollectionChangedEventArgs e)
        {
            var target = _targetReference.Target;
            if (target != null)
            {
                // A new delegate is bound to the live target for each event, since only the target
                // and the method are stored.
                var handler =
                    (NotifyCollectionChangedEventHandler)
                        Delegate.CreateDelegate(typeof (NotifyCollectionChangedEventHandler), target, _method, true);
                if (handler != null)
                {
                    handler(sender, e);
                }
            }
            else
            {
                UnsubscribeCollection();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var handler = (NotifyCollectionChangedEventHandler) _delegateHandler.Target;
            if (handler != null)
            {
                handler(sender, e);
            }
            else
            {
                UnsubscribeCollection();
            }
        }

        private void UnsubscribeCollection()
        {
            if (_observedCollection != null)
            {
                _observedCollection.CollectionChanged -= _delegatingHandler;
                _observedCollection = null;
            }
        }
    }
}
