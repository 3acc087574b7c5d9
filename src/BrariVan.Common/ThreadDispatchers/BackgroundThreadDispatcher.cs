/*
 * Runs each dispatched action as its own task on the given scheduler, and keeps a set of
 * unfinished tasks so that Dispose can cancel them and wait for them. Each task removes itself
 * from the set when it finishes, and Dispatch adds it only if it has not already completed.
 * Dispose holds the write side of _disposingLock, which every timer from CreateTimer tries to
 * read-lock before ticking, so ticks are skipped while disposal runs. An exception from an action
 * is logged and passed to the "UnhandledPolicy" handler, and it is rethrown only when that handler
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Common.Logging;
using BrariVan.Common.Instrumentation;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Dispatches any action for invoke into background threads from thread pool.
    /// </summary>
    internal class BackgroundThreadDispatcher : IDispatcherFacade
    {
        /// <summary>
        /// Logger for Autobahn framework.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Common");
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// Holds tasks that have started but not finished; it is read and changed only under
        /// _lockObject.
        /// </summary>
        private readonly HashSet<Task> _tasks = new HashSet<Task>();
        private readonly object _lockObject = new object();
        /// <summary>
        /// Shared with every timer made by CreateTimer, which tries to take it in read mode without
        /// waiting and skips its tick if it cannot.
        /// </summary>
        private readonly ReaderWriterLockSlim _disposingLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private bool _isDisposed;

        /// <summary>
        /// Creates the background dispatcher.
        /// </summary>
        /// <param name="taskScheduler">the scheduler to run task with.</param>
        [InjectionConstructor]
        public BackgroundThreadDispatcher(TaskScheduler taskScheduler = null)
        {
            // A null scheduler falls back to TaskScheduler.Default, which runs tasks on the thread
            // pool.
            _taskFactory = new TaskFactory(taskScheduler ?? TaskScheduler.Default);
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Dispatches the action in background thread.
        /// </summary>
        /// <param name="action">the action to dispatch.</param>
        /// <param name="description">the description of the action to dispatch.</param>
        public void Dispatch(Action action, string description)
        {
            Guard.IsFalse(_isDisposed, () => "Already disposed: " + GetType());
            var dispInfo = DispatcherUtilities.CreateDispatchInfo<BackgroundThreadDispatcher>(description);
            // Declared before StartNew so the task body can capture it; if the body finishes
            // before the assignment, its finally sees null and leaves the set alone.
            Task tsk = null;
            var ct = _cancellationTokenSource.Token;
            var caller = InstrumentationContext.GetDispatchingMethod() + " to bckgr disp";
            tsk = _taskFactory.StartNew( taskState =>
                {
                    var taskName = (string) taskState;
                    Logger.TraceFormat(Properties.Messages.BackgroundThreadDispatcherStartsTaskLogMessage, taskName);
                    if (string.IsNullOrEmpty(Thread.CurrentThread.Name)) {
                        Thread.CurrentThread.Name = "Autobahn background";
                    }
                    // If cancellation was requested before the body starts, the task ends as
                    // canceled and the action never runs.
                    ct.ThrowIfCancellationRequested();
                    try
                    {
                        InstrumentationContext.InstrumentateAction(action, description, caller).Invoke();
                        Logger.TraceFormat(Properties.Messages.BackgroundThreadDispatcherFinishesTaskLogMessage, taskName);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceFormat(Properties.Messages.ExceptionInBackgroundThreadLogMessage, description);
                        dispInfo.UpdateException(ex);
                        // Otherwise the exception is swallowed and the task completes normally.
                        if (ex.Handle("UnhandledPolicy")) { throw; }
                    }
                    finally
                    {
                        if (tsk != null)
                        {
                            lock (_lockObject)
                            {
                                if (_tasks.Contains(tsk)) { _tasks.Remove(tsk); }
                            }
                        }
                    }
                },
                description, ct);
            lock (_lockObject)
            {
                // Covers a task that finished before it could remove itself, so it is disposed
                // here rather than tracked.
                if (tsk.IsCompleted) { tsk.Dispose(); return; }
                _tasks.Add(tsk);
            }
        }

        /// <summary>
        /// Creates the timer.
        /// </summary>
        /// <param name="description">Text message to describe the timer.</param>
        /// <returns>
        /// The timer.
        /// </returns>
        public ITimer CreateTimer(String description = null)
        {
            Guard.IsFalse(_isDisposed, () => "Already disposed: " + GetType());
            return new BackgroundThreadDispatcherTimerAdapter(_disposingLock, () => _isDisposed);
        }

        /// <summary>
        /// Disposes the dispatcher.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Waits up to 3 seconds for running timer ticks to release their read locks; if the
            // lock is not taken, disposal still goes ahead.
            var lockTaken = _disposingLock.TryEnterWriteLock(TimeSpan.FromSeconds(3));
            _isDisposed = true;
            try
            {
                _cancellationTokenSource.Cancel();
                List<Task> copyOfTasks;
                lock (_lockObject)
                {
                    // The set is copied under the lock because finishing tasks remove themselves
                    // at the same time.
                    copyOfTasks = _tasks.ToList();
                }

                var canceledTasks = new List<String>();
                foreach (var taskToWaitFor in copyOfTasks)
                {
                    var waitComplete = false;
                    try
                    {
                        // Each task gets its own 3-second wait, so three stuck tasks can delay
                        // Dispose by about 9 seconds.
                        waitComplete = taskToWaitFor.Wait(TimeSpan.FromSeconds(3));
                    }
                    catch (AggregateException)
                    { waitComplete = true; }
                    finally
                    {
                        if (waitComplete) {
                            taskToWaitFor.Dispose();
                        } else {
                            // AsyncState is the description passed as state to StartNew; stuck
                            // tasks "Load" and "Save" are logged as "Load, Save".
                            canceledTasks.Add((String) taskToWaitFor.AsyncState);
                        }
                    }
                }

                var listOfTasks = String.Join(", ", canceledTasks);
                if (!String.IsNullOrEmpty(listOfTasks))
                {
                    Logger.TraceFormat(Properties.Messages.BackgroundThreadsCannotBeStoppedLogMessage, listOfTasks);
                }

                // Tasks that did not stop are dropped from tracking without being disposed.
                _tasks.Clear();
            }
            finally
            {
                if (lockTaken) { _disposingLock.ExitWriteLock(); }
            }
        }
    }
}
