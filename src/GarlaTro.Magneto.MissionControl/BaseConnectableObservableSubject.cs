/*
 * Holds back notifications until a one-time Connect supplies the observers, then delivers them.
 * Synchronous calls made before Connect are recorded in order and replayed by Connect.
 * Asynchronous calls made before Connect return tasks chained onto the connect latch, so they run
 * against the connected observers. The latch is both the connected flag and the lock object, which
 * keeps recording and connecting from interleaving.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.MissionControl
{
    internal abstract class BaseConnectableObservableSubject<TObserver>: BaseObservableSubject<TObserver>, IConnectableObservableSubject<TObserver>
    {
        /// <summary>
        /// Completed once, by Connect; every Execute override reads Task.IsCompleted as the
        /// connected flag.
        /// </summary>
        private readonly TaskCompletionSource<bool> _connectLatch = new TaskCompletionSource<bool>();
        private readonly TaskFactory                _taskFactory;

        /// <summary>
        /// Pending synchronous actions in call order, appended only under the lock while the latch
        /// is incomplete.
        /// </summary>
        private List<Action<TObserver>> _recordedActions = new List<Action<TObserver>>();

        public BaseConnectableObservableSubject(TaskFactory taskFactory): base(taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _taskFactory = taskFactory;
        }

        public void Connect(TObserver[] observers)
        {
            lock (_connectLatch)
            {
                ObserverUpdate(currentObservers =>
                {
                    var newObservers = new List<TObserver>(currentObservers.Count + observers.Length);
                    // Incoming observers go ahead of any already registered: connecting [A] onto
                    // existing [X] gives [A, X].
                    newObservers.AddRange(observers);
                    newObservers.AddRange(currentObservers);

                    return newObservers;
                });

                // The latch is completed inside the same lock that Execute holds while recording.
                // After this point no action can be added to the list, so the replay below sees
                // every recorded action.
                if (!_connectLatch.TrySetResult(true))
                {
                    throw new InvalidOperationException("Can not connect instance twice");
                }
            }

            // Recorded actions are replayed in their original order; Execute now finds the latch
            // completed and hands each one straight to the base delivery.
            foreach (var action in _recordedActions)
            {
                Execute(action);
            }

            _recordedActions = null;
        }

        protected override void Execute(Action<TObserver> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            // This fast path skips the lock once connected; the re-check under the lock covers a
            // Connect that completes between the two checks.
            if (_connectLatch.Task.IsCompleted)
            {
                base.Execute(action);
                return;
            }

            lock (_connectLatch)
            {
                if (!_connectLatch.Task.IsCompleted)
                {
                    _recordedActions.Add(action);
                    return;
                }
            }

            base.Execute(action);
        }

        protected override Task ExecuteAsync(Func<TObserver, Task> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            if (_connectLatch.Task.IsCompleted)
            {
                return base.ExecuteAsync(action);
            }

            lock (_connectLatch)
            {
                if (!_connectLatch.Task.IsCompleted)
                {
                    // The call is deferred by continuing on the latch task with the factory's
                    // scheduler; Unwrap flattens the nested Task<Task> into one task that
                    // completes when the observers' tasks do.
                    return _connectLatch.Task.ContinueWith(_ => base.ExecuteAsync(action), _taskFactory.Scheduler).Unwrap(_taskFactory.Scheduler);
                }
            }

            return base.ExecuteAsync(action);
        }

        protected override Task<T> ExecuteAsync<T>(Func<TObserver, Task<T>> action, T defaultValue, Func<T[], T> aggregator)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            if (_connectLatch.Task.IsCompleted)
            {
                return base.ExecuteAsync(action, defaultValue, aggregator);
            }

            lock (_connectLatch)
            {
                if (!_connectLatch.Task.IsCompleted)
                {
                    // This is the same deferral as the non-generic overload, so the aggregate is
                    // computed only over the observers supplied by Connect.
                    return _connectLatch.Task.ContinueWith(_ => base.ExecuteAsync(action, defaultValue, aggregator), _taskFactory.Scheduler).Unwrap(_taskFactory.Scheduler);
                }
            }

            return base.ExecuteAsync(action, defaultValue, aggregator);
        }
    }
}
