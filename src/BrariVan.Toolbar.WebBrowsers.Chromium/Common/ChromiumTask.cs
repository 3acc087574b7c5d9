namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    using global::Common.Logging;

    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.Foundation.Logging;

    using Xilium.CefGlue;

    /// <summary>
    /// Helper class for dealing with cef tasks.
    /// </summary>
    public static class ChromiumTask
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ChromiumTask));
        /// <summary>
        /// How long a posted task may wait in the thread's queue before it is canceled. Once a task
        /// has started, no limit applies.
        /// </summary>
        private static readonly TimeSpan PostTimeout = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Shared across all threads so every posted task gets a distinct id in the logs.
        /// </summary>
        private static long _taskID;

        /// <summary>
        /// Run async operation on thread in synchronous manner.
        /// </summary>
        /// <param name="threadId">Cef thread.</param>
        /// <param name="taskName">Task name.</param>
        /// <param name="source">Task initiator source.</param>
        /// <param name="action">Action to execute.</param>
        /// <param name="propagateCorrelationId">Indicates whether correlation id of caller should be propagated to taken operation.</param>
        public static async Task Run(
            CefThreadId threadId,
            string taskName,
            string source,
            Action action,
            bool propagateCorrelationId = false)
        {
            // Wraps the action as a function returning a dummy value so both overloads share one
            // code path.
            await Run(threadId, taskName, source, () =>
            {
                action();
                return true;
            }, propagateCorrelationId);
        }

        /// <summary>
        /// Run async operation on thread in asynchronous manner.
        /// </summary>
        /// <param name="threadId">Cef thread.</param>
        /// <param name="taskName">Task name.</param>
        /// <param name="source">Task initiator source.</param>
        /// <param name="action">Action to execute.</param>
        /// <param name="propagateCorrelationId">Indicates whether correlation id of caller should be propagated to taken operation.</param>
        public static async Task Schedule(
            CefThreadId threadId,
            string taskName,
            string source,
            Action action,
            bool propagateCorrelationId = false)
        {
            await Schedule(threadId, taskName, source, () =>
            {
                action();
                return true;
            }, propagateCorrelationId);
        }

        /// <summary>
        /// Run async operation on thread in synchronous manner.
        /// </summary>
        /// <typeparam name="T">Action result.</typeparam>
        /// <param name="threadId">Cef thread.</param>
        /// <param name="taskName">Task name.</param>
        /// <param name="source">Task initiator source.</param>
        /// <param name="func">Function to execute.</param>
        /// <param name="propagateCorrelationId">Indicates whether correlation id of caller should be propagated to taken operation.</param>
        public static async Task<T> Run<T>(
            CefThreadId threadId,
            string taskName,
            string source,
            Func<T> func,
            bool propagateCorrelationId = false)
        {
            // Already on the target thread: the function runs inline with no posting, no task id
            // and no timeout, and its exceptions propagate directly to the caller.
            if (CefRuntime.CurrentlyOn(threadId))
            {
                Log.TraceFormat("We are currently on thread '{0}'. Running action without posting...", threadId);
                return func();
            }

            return await Schedule(threadId, taskName, source, func, propagateCorrelationId);
        }

        /// <summary>
        /// Run async operation on thread in asynchronous manner.
        /// </summary>
        /// <typeparam name="T">Action result.</typeparam>
        /// <param name="threadId">Cef thread.</param>
        /// <param name="taskName">Task name.</param>
        /// <param name="source">Task initiator source.</param>
        /// <param name="func">Function to execute.</param>
        /// <param name="propagateCorrelationId">Indicates whether correlation id of caller should be propagated to taken operation.</param>
        public static async Task<T> Schedule<T>(
            CefThreadId threadId,
            string taskName,
            string source,
            Func<T> func,
            bool propagateCorrelationId = false)
        {
            // Interlocked keeps ids unique when several threads schedule at once.
            var newTaskId = Interlocked.Increment(ref _taskID);

            Log.Trace($"Posting {source} task {newTaskId} ('{taskName}') to thread '{threadId}'");

            // The correlation variant captures the caller's context in its constructor, which runs
            // here on the calling thread before the task crosses threads.
            var chromeTask = propagateCorrelationId
                ? new AsyncCefTaskWithCorrelationId<T>(newTaskId, taskName, source, func)
                : new AsyncCefTask<T>(newTaskId, taskName, source, func);

            // Because this method is async, the exception below reaches the caller through the
            // returned task, not at the call site.
            if (CefRuntime.PostTask(threadId, chromeTask))
            {
                Log.Debug($"{source} task  {newTaskId} '{taskName}' posted to thread '{threadId}'");
            }
            else
            {
                throw new InvalidOperationException(
                        $"Cannot post {source} task {newTaskId} '{taskName}' to thread '{threadId}'. CefRuntime.PostTask returned 'false'.");
            }
            
            // Fire-and-forget timer: after one minute it cancels the task only if it has not
            // started yet. If the task already ran, the cancel attempt finds the counter taken and
            // does nothing.
            TaskHelper.IgnoreAwait(
                TaskHelper.LogAndIgnoreExceptions(
                    Task.Delay(PostTimeout)
                        .ContinueWith(t => chromeTask.TryCancelIfNotStarted()),
                    Log,
                    "Exception while cancelling task because of timeout"));

            try
            {
                // Completes with the function's result or rethrows its exception. A cancellation
                // from the timer is turned into a TimeoutException below.
                return await chromeTask.ExecutionTask;
            }
            catch (OperationCanceledException)
            {
                Log.WarnFormat("Task {0} '{1}' has not been started on thread '{2}' after {3} sec",
                               newTaskId, taskName, threadId, PostTimeout.TotalSeconds);
                throw new TimeoutException(
                    $"Timeout exceeded for posting task {newTaskId} '{taskName}' to thread '{threadId}'");
            }
        }

        private class AsyncCefTask<T> : CefTask
        {
            private readonly long _id;

            private readonly string _name;
            
            private readonly string _source;

            private readonly Func<T> _func;

            /// <summary>
            /// Completed exactly once, by either Execute or TryCancelIfNotStarted, never both.
            /// </summary>
            private readonly TaskCompletionSource<T> _executionTaskCompletionSource;

            /// <summary>
            /// Start/cancel arbitration: whichever call increments this first, to 1, wins. Any
            /// later increment sees 2 or more and does nothing.
            /// </summary>
            private int _startedOrCanceledCount;

            private readonly Stopwatch _stopwatch = new Stopwatch();

            public AsyncCefTask(long id, string name, string source, Func<T> func)
            {
                _id = id;
                _name = name;
                _func = func;
                _source = source;

                _executionTaskCompletionSource = new TaskCompletionSource<T>();

                // Started at construction, so the logged times include the wait in the queue, not
                // just the run time.
                _stopwatch.Start();
            }

            public Task<T> ExecutionTask => _executionTaskCompletionSource.Task;
            
            public void TryCancelIfNotStarted()
            {
                // Only the first increment cancels. If Execute already started, the running work
                // is not interrupted.
                if (Interlocked.Increment(ref _startedOrCanceledCount) == 1)
                {
                    _executionTaskCompletionSource.SetCanceled();
                }
            }

            private bool TryStartIfNotCanceled()
            {
                return Interlocked.Increment(ref _startedOrCanceledCount) == 1;
            }

            protected override void Execute()
            {
                // Returns false when the timeout has already canceled the task, in which case the
                // function never runs.
                if (TryStartIfNotCanceled())
                {
                    try
                    {
                        Log.Trace($"Executing {_source} task {_id} '{_name}'");
                        var result = _func.Invoke();
                        Log.DebugFormat("Execution of task {0} '{1}' completed successfully after {2} ms", 
                            _id,_name, _stopwatch.ElapsedMilliseconds);
                        _executionTaskCompletionSource.SetResult(result);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"Exception while executing task {_id} '{_name}' after {_stopwatch.ElapsedMilliseconds} ms", ex);
                        // Failures are delivered to the awaiting caller rather than thrown on the
                        // CEF thread.
                        _executionTaskCompletionSource.SetException(ex);
                    }
                }
                else
                {
                    // The caller has already received a TimeoutException for this task.
                    Log.Warn(
                        $"Skipping execution of {_source} task {_id} '{_name}' after {_stopwatch.ElapsedMilliseconds} ms because it is canceled.");
                }
            }
        }

        /// <summary>
        /// Runs the work under the correlation context captured at construction, so log entries on
        /// the CEF thread carry the caller's correlation id.
        /// </summary>
        private class AsyncCefTaskWithCorrelationId<T> : AsyncCefTask<T>
        {
            private CorrelationContext _correlationContext;

            public AsyncCefTaskWithCorrelationId(long id, string name, string source, Func<T> func)
                : base(id, name, source, func)
            {
                // Captured in the constructor, which Schedule calls on the caller's thread before
                // posting.
                _correlationContext = LogContextExtensions.ExtractCorrelationContext();
            }

            protected override void Execute()
            {
                // executing original action but with correlation id of the caller
                LogContextExtensions.ExecuteWithCorrelationId(
                    base.Execute,
                    _correlationContext);
            }
        }
    }
}
