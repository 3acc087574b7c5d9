/*
 * Delivers a typed payload to subscribers, each of which runs its action through one of three
 * dispatchers chosen from a ThreadOption when it subscribes. Subscriptions live in the base
 * class's Subscriptions collection, guarded by SubscriptionsLock. A side dictionary maps
 * kept-alive action delegates to their subscription, so Unsubscribe(Action) can find them without
 * a scan. Publish passes the payload straight to the base InternalPublish, and each
 * DispatcheredEventSubscription hands its action call to its dispatcher rather than calling it
 * inline. Subscriptions can be removed by delegate or by the SubscriptionToken that Subscribe
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common.Events;
using BrariVan.Common.ThreadDispatchers;
using Action = System.Action;

namespace BrariVan.Common
{
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly IDispatcherFacade _backgroundDispatcher;
        private readonly IDispatcherFacade _uiDispatcher;
        private readonly IDispatcherFacade _publisherThreadDispatcher;
        /// <summary>
        /// Read and written only inside lock (SubscriptionsLock), in Subscribe and both Unsubscribe
        /// overloads; lookups use delegate equality, so a different delegate instance for the same
        /// target and method finds the same entry.
        /// </summary>
        private readonly Dictionary<Action<TPayload>, IEventSubscription> _subscriptionsDictionary = new Dictionary<Action<TPayload>, IEventSubscription>();

        /// <summary>
        /// Uses a background dispatcher on the default TaskScheduler, a UI dispatcher at Normal
        /// priority and a publisher-thread dispatcher.
        /// </summary>
        public CompositePresentationEvent()
            : this(new BackgroundThreadDispatcher(System.Threading.Tasks.TaskScheduler.Default), new UIThreadDispatcher(System.Windows.Threading.DispatcherPriority.Normal), new PublisherThreadDispatcher())
        {}

        public CompositePresentationEvent(IDispatcherFacade backgroundDispatcher, IDispatcherFacade uiDispatcher, IDispatcherFacade publisherThreadDispatcher)
        {
            Guard.ArgumentIsNotNull(backgroundDispatcher, "backgroundDispatcher");
            Guard.ArgumentIsNotNull(uiDispatcher, "uiDispatcher");
            Guard.ArgumentIsNotNull(publisherThreadDispatcher, "publisherThreadDispatcher");

            _backgroundDispatcher = backgroundDispatcher;
            _uiDispatcher = uiDispatcher;
            _publisherThreadDispatcher = publisherThreadDispatcher;
        }

        /// <summary>
        /// The four shorter overloads all end in the virtual Subscribe below; their defaults are
        /// the publisher thread, a weak reference to the subscriber and no filter.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Shared filter that accepts every payload, used when Subscribe gets a null filter.
        /// </summary>
        private static readonly Predicate<TPayload> TruePredicate = a => true;

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;
            if (filter != null)
            {
                // A supplied filter is held with the same strength as the action.
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            }
            else
            {
                filterReference = new DelegateReference(TruePredicate, true);
            }

            EventSubscription<TPayload> subscription;
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new DispatcheredEventSubscription<TPayload>(actionReference, filterReference, _publisherThreadDispatcher);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new DispatcheredEventSubscription<TPayload>(actionReference, filterReference, _backgroundDispatcher);
                    break;
                case ThreadOption.UIThread:
                    subscription = new DispatcheredEventSubscription<TPayload>(actionReference, filterReference, _uiDispatcher);
                    break;
                // Any ThreadOption value outside the three named cases falls back to the
                // publisher-thread dispatcher.
                default:
                    subscription = new DispatcheredEventSubscription<TPayload>(actionReference, filterReference, _publisherThreadDispatcher);
                    break;
            }

            lock (SubscriptionsLock)
            {
                // Keyed by the delegate, so subscribing the same delegate again overwrites the
                // entry and it points at the newest subscription. The key holds the delegate
                // strongly, so only kept-alive subscriptions are mapped.
                if (keepSubscriberReferenceAlive)
                {
                    _subscriptionsDictionary[subscription.Action] = subscription;
                }
                return (InternalSubscribe(subscription));
            }
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        /// <summary>
        /// Tries the dictionary first; a weakly held subscription is never in it, so the fallback
        /// scans Subscriptions and compares each action with ==, which for delegates matches on
        /// target and method. An unknown subscriber is ignored.
        /// </summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (SubscriptionsLock)
            {
                IEventSubscription subscription;
                var resultFound = _subscriptionsDictionary.TryGetValue(subscriber, out subscription);
                if (resultFound)
                {
                    _subscriptionsDictionary.Remove(subscriber);
                    Subscriptions.Remove(subscription);
                }
                else
                {
                    subscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
                    if(subscription == null)
                    {
                        return;
                    }
                    Subscriptions.Remove(subscription);
                }
            }
        }

        public override void Unsubscribe(SubscriptionToken token)
        {
            lock (SubscriptionsLock)
            {
                // SubscriptionToken equality compares the token's inner Guid, so the matching
                // token is found even through a different reference; an unknown token is ignored.
                var subscription = Subscriptions.FirstOrDefault(evt => object.Equals(evt.SubscriptionToken, token));
                if (subscription == null)
                {
                    return;
                }

                // The map entry is dropped as well, so a later Unsubscribe(Action) cannot find a
                // subscription that is already gone. A weakly held action whose target was
                // collected is null and was never mapped.
                var action = ((EventSubscription<TPayload>)subscription).Action;
                if (action != null)
                {
                    _subscriptionsDictionary.Remove(action);
                }
                Subscriptions.Remove(subscription);
            }
        }

        /// <summary>
        /// Always scans Subscriptions linearly and never the dictionary, so both weakly and
        /// strongly held subscribers are found.
        /// </summary>
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription subscription;
            lock (SubscriptionsLock)
            {
                subscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
            }
            return subscription != null;
        }

        /// <summary>
        /// Subscription that routes the action call to a dispatcher fixed at construction, one of
        /// the three held by the enclosing event.
        /// </summary>
        private class DispatcheredEventSubscription<T> : EventSubscription<T>
        {
            private readonly IDispatcherFacade _dispatcher;

            public DispatcheredEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, IDispatcherFacade dispatcher)
                : base(actionReference, filterReference)
            {
                _dispatcher = dispatcher;
            }

            public override void InvokeAction(Action<T> action, T argument)
            {
                // The action and payload are captured in a closure, and the dispatcher decides
                // where and when that closure runs; the string is a label passed along with it.
                _dispatcher.Dispatch(() => action(argument), "Invoke action from DispatcheredEventSubscription");
            }
        }
    }

}
