using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Threading
{
    /// <summary>
    /// Creates tasks with regular APM
    /// </summary>
    public class TimedTaskFactory : ITimedTaskFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<TimedTaskFactory>();

        /// <summary>
        /// Wait for the given delay.
        /// </summary>
        public Task Delay(TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Delay(timeout, cancellationToken);
        }

        /// <summary>
        /// Wait for the given delay.
        /// </summary>
        public Task Delay(int timeoutMs, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Delay(timeoutMs, cancellationToken);
        }

        /// <summary>
        /// Wait for the given number of tasks to complete, return false if they did not complete withing
        /// the given timeout. 
        /// Note that this wait may return before all faulting tasks are completed, which means some events
        /// of the tasks may be completed behind the scenes (ourside of this method execution).
        /// </summary>
        public async Task<bool> WhenAll(IEnumerable<Task> tasks, TimeSpan timeout)
        {
            // Materialised once so the same task instances are awaited and, on timeout, observed.
            var tasksArray = tasks.ToArray();
            // The timer is not cancelled when the tasks finish first; it just runs out unobserved.
            var delayTask = Task.Delay(timeout);

            var completedTask = await TaskHelper.WhenAny(delayTask, TaskHelper.WhenAll(tasksArray)).ConfigureAwait(false);
            if (completedTask == delayTask)
            {
                Log.WarnFormat("Tasks are not completed within the given time: {0}.", timeout);

                // observe other tasks which are still running, so that we are aware about possible errors
                foreach (var taskToObserve in tasksArray)
                {
                    // Each unfinished task gets a logging continuation so a later fault is
                    // observed and logged.
                    TaskHelper.IgnoreAwait(TaskHelper.LogAndIgnoreExceptions(taskToObserve, Log, "Timed out task completed with fault, observing error"));
                }

                return false;
            }

            // Awaiting the finished WhenAll rethrows the first fault of the tasks.
            await completedTask;

            return true;
        }

        /// <summary>
        /// Wait for the given task. If task will not complete within <paramref name="timeout"/>
        /// will cancel the task and return <see langword="false"/>.
        /// </summary>
        public async Task<bool> TimeoutAfter(Task task, TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Cancelling the token ends the wait early without throwing, and it is reported as a
            // timeout.
            var waitTask = TaskHelper.IgnoreCancellation(Delay(timeout, cancellationToken));
            var completedTask = await Task.WhenAny(waitTask, task).ConfigureAwait(false);
            // If the task won, its exception is rethrown here; the delay never faults since
            // cancellation is ignored.
            await completedTask.ConfigureAwait(false);

            if (completedTask == waitTask)
            {
                var message = cancellationToken.IsCancellationRequested
                        ? "Task wait cancelled"
                        : string.Format("Task is not completed within the given time: {0}.", timeout); 

                Log.Warn(message);

                // observe the task which is still running (in case of async void methods this is a last
                // change to observe possible error
                TaskHelper.IgnoreAwait(TaskHelper.LogAndIgnoreExceptions(task, Log, "Timed out task completed with fault, observing error"));

                // The task itself is not cancelled; it keeps running after false is returned.
                return false;
            }

            return true;
        }
    }
}
