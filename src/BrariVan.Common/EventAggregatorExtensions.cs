namespace BrariVan.Common
{
    using System;
    using System.Reactive.Linq;

    /// <summary>
    /// <see cref="IEventAggregator"/> related extensions.
    /// </summary>
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Converts a <see cref="IEventAggregator"/> to an observable.
        /// </summary>
        /// <typeparam name="T">The event type to subscribe for.</typeparam>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <returns>The observable stream.</returns>
        public static IObservable<T> ToObservable<T>(this IEventAggregator eventAggregator)
        {
            Guard.ArgumentIsNotNull(eventAggregator, "eventAggregator");

            // Create runs once per subscriber, so each subscription fetches the event and adds its
            // own handler.
            return Observable.Create<T>(s =>
            {
                var evt = eventAggregator.GetEvent<CompositePresentationEvent<T>>();
                // Only values are forwarded, so the resulting sequence never completes or errors
                // on its own.
                evt.Subscribe(s.OnNext);

                // Disposing the subscription removes this observer's handler from the event.
                return () => evt.Unsubscribe(s.OnNext);
            });
        }

        /// <summary>
        /// Redirects the source of the observable sequence to the specified <paramref name="eventAggregator"/>.
        /// </summary>
        /// <typeparam name="T">The type of an element.</typeparam>
        /// <param name="observable">The observable.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <returns>The disposable redirection.</returns>
        public static IDisposable RedirectTo<T>(this IObservable<T> observable, IEventAggregator eventAggregator)
        {
            Guard.ArgumentIsNotNull(observable, "observable");
            Guard.ArgumentIsNotNull(eventAggregator, "eventAggregator");

            // The event is looked up once, when the redirection is set up.
            var evt = eventAggregator.GetEvent<CompositePresentationEvent<T>>();
            // No error handler is given, so Rx rethrows an error from the source. Completion
            // simply ends the redirection.
            return observable.Subscribe(evt.Publish);
        }

        /// <summary>
        /// Redirects the source of the observable sequence to the specified <paramref name="eventAggregator"/>.
        /// </summary>
        /// <typeparam name="T">The type of an element.</typeparam>
        /// <typeparam name="TEvent">The type of the aggregator event.</typeparam>
        /// <param name="observable">The observable.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="converter">The converter.</param>
        /// <returns>The disposable redirection.</returns>
        public static IDisposable RedirectTo<T, TEvent>(
            this IObservable<T> observable,
            IEventAggregator eventAggregator,
            Func<T, TEvent> converter)
        {
            Guard.ArgumentIsNotNull(observable, "observable");
            Guard.ArgumentIsNotNull(eventAggregator, "eventAggregator");
            Guard.ArgumentIsNotNull(converter, "converter");

            var evt = eventAggregator.GetEvent<CompositePresentationEvent<TEvent>>();
            // Each element is converted before it is published, so the event type follows TEvent,
            // not T.
            return observable.Subscribe(i => evt.Publish(converter(i)));
        }
    }
}
