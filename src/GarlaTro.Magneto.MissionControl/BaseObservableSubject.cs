/*
 * Keeps an observer list and fans synchronous and task-returning calls out to it. Writers replace
 * the list under a lock through ObserverUpdate and publish a fresh array snapshot. Readers take
 * that volatile array once per call, so each call delivers to the set that existed when it
 * started, even if observers change meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.MissionControl
{
    internal class BaseObservableSubject<TObserver>
    {
        private readonly object        _lock = new object();
        private readonly TaskFactory   _taskFactory;

        private List<TObserver> _observers = new List<TObserver>();
        /// <summary>
        /// The snapshot is read without locking; it is replaced wholesale rather than changed in
        /// place, so iterating it is unaffected by later updates.
        /// </summary>
        private volatile TObserver[] _currentObservers = new TObserver[] {};

        public BaseObservableSubject(TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _taskFactory = taskFactory;
        }

        protected virtual void Execute(Action<TObserver> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            var currentObservers = _currentObservers;

            foreach (var observer in currentObservers)
            {
                action(observer);
            }
        }

        protected virtual Task ExecuteAsync(Func<TObserver, Task> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            return ExecuteAsync(action, _currentObservers);
        }

        protected virtual Task<T> ExecuteAsync<T>(Func<TObserver, Task<T>> action, T defaultValue, Func<T[], T> aggregator)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            return ExecuteAsync(action, _currentObservers, defaultValue, aggregator);
        }

        protected void ObserverUpdate(Func<List<TObserver>, List<TObserver>> updateFunc)
        {
            lock (_lock)
            {
                // The update function receives the current list and returns the list to keep,
                // which may be the same instance or a new one.
                _observers = updateFunc(_observers);
                _currentObservers = _observers.ToArray();
            }
        }

        private Task ExecuteAsync(Func<TObserver, Task> action, TObserver[] observers)
        {
            // With no observers the result is an already completed task; with one observer it is
            // that observer's own task, with no combining wrapper.
            if (observers.Length == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            if (observers.Length == 1)
            {
                return action(observers[0]);
            }

            var tasks = new Task[observers.Length];

            for (var i = 0; i < observers.Length; i++)
            {
                tasks[i] = action(observers[i]);
            }

            // Every call is started before the wait, so observers run concurrently and the
            // returned task completes after the last one.
            return _taskFactory.WhenAll(tasks);
        }

        private Task<T> ExecuteAsync<T>(Func<TObserver, Task<T>> action, TObserver[] observers, T defaultValue, Func<T[], T> aggregator)
        {
            if (observers.Length == 0)
            {
                // With no observers the caller's default is returned; for example, the window-open
                // query gets false.
                return ThreadingExtensions.FromValue(defaultValue);
            }

            if (observers.Length == 1)
            {
                return action(observers[0]);
            }

            var tasks = new Task<T>[observers.Length];

            for (var i = 0; i < observers.Length; i++)
            {
                tasks[i] = action(observers[i]);
            }

            // The results are read only after all tasks finish, so the aggregator receives values
            // in observer order. A faulted task makes Result throw an AggregateException inside
            // this continuation, which faults the returned task.
            return _taskFactory.ContinueWhenAll(tasks, _ =>
            {
                var context = tasks.Select(x => x.Result).ToArray();

                return aggregator(context);
            });
        }
    }
}
