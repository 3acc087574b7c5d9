/*
 * Keeps one shared event object per event type, created on first request and reused for every
 * later call with the same type. Closed CompositePresentationEvent<T> types are built by
 * reflection and handed the three dispatchers held in _args; every other event type comes from its
 * parameterless constructor.
 */
using System;
using System.Collections.Concurrent;
using BrariVan.Common.ThreadDispatchers;

namespace BrariVan.Common.Events
{
    internal sealed class EventAggregatorUsingDispatchers : IEventAggregator
    {
        private readonly ConcurrentDictionary<Type, EventBase> _events = new ConcurrentDictionary<Type, EventBase>();
        private readonly object[] _args;

        public EventAggregatorUsingDispatchers(IDispatcherFacade backgroundDispatcher, IDispatcherFacade uiDispatcher)
        {
            Guard.ArgumentIsNotNull(backgroundDispatcher, nameof(backgroundDispatcher));
            Guard.ArgumentIsNotNull(uiDispatcher, nameof(uiDispatcher));

            // The order here decides which constructor Activator.CreateInstance binds to:
            // background, then UI, then publisher-thread dispatcher.
            _args = new object[] { backgroundDispatcher, uiDispatcher, new PublisherThreadDispatcher() };
        }

        public TEventType GetEvent<TEventType>()
            where TEventType : EventBase, new()
        {
            // Under contention ConcurrentDictionary.GetOrAdd may run the factory more than once,
            // but only one instance is stored and returned to all callers.
            return (TEventType)_events.GetOrAdd(typeof(TEventType), key => CreateEvent<TEventType>());
        }

        private TEventType CreateEvent<TEventType>()
            where TEventType : EventBase, new()
        {
            TEventType result;

            // Only closed forms of CompositePresentationEvent<> get the dispatchers; a subclass of
            // it is not generic over that definition and so takes the new() path.
            if (!typeof(TEventType).IsGenericType || typeof(TEventType).GetGenericTypeDefinition() != typeof(CompositePresentationEvent<>))
            {
                result = new TEventType();
            }
            else
            {
                result = (TEventType)Activator.CreateInstance(typeof(CompositePresentationEvent<>).MakeGenericType(typeof(TEventType).GetGenericArguments()),
                    _args);
            }

            return result;
        }
    }
}
