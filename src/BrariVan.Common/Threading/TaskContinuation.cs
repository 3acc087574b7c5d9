using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace BrariVan.Common.Threading {
    /// <summary>
    /// Runs asynchronous operations one after another: each operation handed to Continue starts on
    /// the scheduler only after the task of the previous one has ended, whatever its outcome.
    /// </summary>
    public sealed class TaskContinuation {
        private readonly object _sync = new object();
        private readonly TaskScheduler _scheduler;
        private Task _last = ThreadingExtensions.TrueTask;

        public TaskContinuation(TaskScheduler scheduler) {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            _scheduler = scheduler;
        }

        public Task Continue(Func<Task> action) {
            Guard.ArgumentIsNotNull(action, "action");

            lock (_sync) {
                var task = _last.ContinueWith(_ => action(), CancellationToken.None, TaskContinuationOptions.None, _scheduler).Unwrap(_scheduler);
                _last = task;
                return task;
            }
        }

        public Task<T> Continue<T>(Func<Task<T>> action) {
            Guard.ArgumentIsNotNull(action, "action");

            lock (_sync) {
                var task = _last.ContinueWith(_ => action(), CancellationToken.None, TaskContinuationOptions.None, _scheduler).Unwrap(_scheduler);
                _last = task;
                return task;
            }
        }
    }
}
