namespace BrariVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Base of the events an <see cref="IEventAggregator"/> gives: keeps the subscriptions and
    /// publishes to those whose subscriber is still alive.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// The subscriptions; read and change them only under <see cref="SubscriptionsLock"/>.
        /// </summary>
        protected ICollection<IEventSubscription> Subscriptions => _subscriptions;

        protected object SubscriptionsLock => _subscriptions;

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            Guard.ArgumentIsNotNull(eventSubscription, nameof(eventSubscription));

            eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (SubscriptionsLock)
            {
                _subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Calls every live subscription; a subscription whose subscriber was collected is dropped.
        /// </summary>
        protected virtual void InternalPublish(params object[] arguments)
        {
            foreach (var strategy in PruneAndReturnStrategies())
            {
                strategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (SubscriptionsLock)
            {
                var subscription = _subscriptions.FirstOrDefault(s => Equals(s.SubscriptionToken, token));
                if (subscription != null)
                {
                    _subscriptions.Remove(subscription);
                }
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (SubscriptionsLock)
            {
                return _subscriptions.Any(s => Equals(s.SubscriptionToken, token));
            }
        }

        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            var strategies = new List<Action<object[]>>();
            lock (SubscriptionsLock)
            {
                for (var i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    var strategy = _subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                    {
                        _subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        strategies.Add(strategy);
                    }
                }
            }
            // Gathered from the end, so reversed to call in the order of subscription.
            strategies.Reverse();
            return strategies;
        }
    }

    /// <summary>
    /// One subscription of an event.
    /// </summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// The call to make on publishing, or null once the subscriber is gone.
        /// </summary>
        Action<object[]> GetExecutionStrategy();
    }

    /// <summary>
    /// A subscription with an action and a filter on the payload, each held strongly or weakly.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;
        private readonly IDelegateReference _filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            Guard.ArgumentIsNotNull(actionReference, nameof(actionReference));
            Guard.ArgumentIsNotNull(filterReference, nameof(filterReference));
            if (!(actionReference.Target is Action<TPayload>))
            {
                throw new ArgumentException($"The action reference must refer to an Action<{typeof(TPayload).Name}>.", nameof(actionReference));
            }
            if (!(filterReference.Target is Predicate<TPayload>))
            {
                throw new ArgumentException($"The filter reference must refer to a Predicate<{typeof(TPayload).Name}>.", nameof(filterReference));
            }

            _actionReference = actionReference;
            _filterReference = filterReference;
        }

        public Action<TPayload> Action => (Action<TPayload>)_actionReference.Target;

        public Predicate<TPayload> Filter => (Predicate<TPayload>)_filterReference.Target;

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            var action = Action;
            var filter = Filter;
            if (action == null || filter == null)
            {
                return null;
            }
            return arguments =>
            {
                var argument = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    argument = (TPayload)arguments[0];
                }
                if (filter(argument))
                {
                    InvokeAction(action, argument);
                }
            };
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }

    /// <summary>
    /// A delegate held strongly, or through a weak reference to its target.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// The delegate, or null once a weakly held target was collected.
        /// </summary>
        Delegate Target { get; }
    }

    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _weakReference;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            Guard.ArgumentIsNotNull(@delegate, nameof(@delegate));

            if (keepReferenceAlive)
            {
                _delegate = @delegate;
            }
            else
            {
                _weakReference = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                {
                    return _delegate;
                }
                if (_method.IsStatic)
                {
                    return Delegate.CreateDelegate(_delegateType, null, _method);
                }
                var target = _weakReference.Target;
                return target != null ? Delegate.CreateDelegate(_delegateType, target, _method) : null;
            }
        }
    }
}
