using System;
using System.Threading;

using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.Model.Event;

namespace GarlaTro.Magneto.Model.Stage
{
    /// <summary>
    ///     <see cref="IStageSubscriptionFactory"/> implementation.
    /// </summary>
    internal sealed class StageSubscriptionFactory : IStageSubscriptionFactory
    {
        private readonly IEventPublisher _publisher;

        private readonly IStageRepository _stageRepository;

        private readonly IStageStrategy _strategy;

        /// <summary>
        ///     Constructs factory instance.
        /// </summary>
        /// <param name="publisher">
        ///     Event publisher.
        /// </param>
        /// <param name="stageRepository">
        ///     Stage repository.
        /// </param>
        /// <param name="strategy">
        ///     Stage comparison strategy.
        /// </param>
        public StageSubscriptionFactory(IEventPublisher publisher, IStageRepository stageRepository, IStageStrategy strategy)
        {
            _publisher = publisher;
            _stageRepository = stageRepository;
            _strategy = strategy;
        }

        /// <see cref="IStageSubscriptionFactory.CreateFinite"/>
        public IObserver<IUnitProgress> CreateFinite(IFiniteStage stage, IUnitProgress target)
        {
            var stageDescriptor = new StageDescriptor(stage, _strategy, target);
            _stageRepository.Add(stageDescriptor);
            return new FiniteObserver(() => _stageRepository.Remove(stageDescriptor), _publisher, stageDescriptor);
        }

        /// <see cref="IStageSubscriptionFactory.CreateIndefinite"/>
        public IDisposable CreateIndefinite(IIndefiniteStage stage)
        {
            var stageDescriptor = new StageDescriptor(stage, _strategy);
            _stageRepository.Add(stageDescriptor);
            return new IndefiniteSubscriptor(() => _stageRepository.Remove(stageDescriptor));
        }

        /// <summary>
        ///     A subscriber that tracks progress state.
        /// </summary>
        private class FiniteObserver : IObserver<IUnitProgress>
        {
            private Action _action;

            private readonly IEventPublisher _publisher;

            private readonly IStageDescriptor _descriptor;

            public FiniteObserver(Action action, IEventPublisher publisher, IStageDescriptor descriptor)
            {
                _action = action;
                _publisher = publisher;
                _descriptor = descriptor;
            }

            /// <see cref="IObserver{T}.OnNext"/>
            public void OnNext(IUnitProgress value)
            {
                var updateEvent = new UpdateStageEvent(value, _descriptor);
                _publisher.Publish(updateEvent);
            }

            /// <see cref="IObserver{T}.OnError"/>
            public void OnError(Exception error)
            {
                // Errors end the stage the same way completion does; the exception itself is
                // dropped.
                Interlocked.Exchange(ref _action, null)?.Invoke();
            }

            /// <see cref="IObserver{T}.OnCompleted"/>
            public void OnCompleted()
            {
                // Only the first OnCompleted or OnError calls Remove; later calls do nothing.
                Interlocked.Exchange(ref _action, null)?.Invoke();
            }
        }

        /// <summary>
        ///     A subscription instance that could be used to tracks an indefinite progress.
        /// </summary>
        private class IndefiniteSubscriptor : IDisposable
        {
            private Action _action;

            public IndefiniteSubscriptor(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                // Only the first Dispose calls the removal; later calls do nothing.
                Interlocked.Exchange(ref _action, null)?.Invoke();
            }
        }
    }
}
