/*
 * Merges stage changes from the stage repository with directly published events into one hot
 * stream. Each descriptor the repository announces is wrapped in a StageChangeEvent and pushed
 * into the same subject that Publish feeds.
 */
using System;
using System.Reactive.Subjects;
using GarlaTro.Magneto.Model.Stage;
using System.Reactive.Linq;

namespace GarlaTro.Magneto.Model.Event
{
    internal sealed class EventsAggregator : IEventsAggregator, IDisposable, IEventPublisher
    {
        private readonly Subject<ISplashInternalEvent> _eventSubject;

        private readonly IDisposable _stageSubscription;

        public EventsAggregator(IStageRepository repository)
        {
            _eventSubject = new Subject<ISplashInternalEvent>();
            // Subscribing the subject as the observer also forwards an error or completion from
            // Stages, which ends the shared stream for every subscriber.
            _stageSubscription = repository.Stages.Select(descriptor => new StageChangeEvent(descriptor)).Subscribe(_eventSubject);
        }

        /// <see cref="IEventsAggregator.InternalEvents"/>
        public IObservable<ISplashInternalEvent> InternalEvents
        {
            get { return _eventSubject; }
        }

        /// <see cref="IEventPublisher.Publish"/>
        public void Publish(ISplashInternalEvent internalEvent)
        {
            _eventSubject.OnNext(internalEvent);
        }

        public void Dispose()
        {
            // The repository link is dropped first so nothing is forwarded into the subject once
            // it is disposed.
            _stageSubscription.Dispose();
            _eventSubject.Dispose();
        }
    }
}
