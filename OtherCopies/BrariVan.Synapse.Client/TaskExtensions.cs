/*
 * Provides extension methods that attach logging, exception-swallowing, cancellable-wait and
 * thread-pool-completion behaviour to tasks. The non-generic overloads wrap their task through
 * ToGenericTask<int>, then reuse the generic Task<T> versions and return the result typed as Task.
 * The log-and-ignore methods underlie IgnoreContinuation. IgnoreContinuation in turn is used by
 * WithWaitCancellationCore, TryCompleteFromCompletedTaskWithBackgroundContinuations and
 * SuppressUnhandledExceptions, so that tasks nobody awaits still have their exceptions observed
 * and logged. The class keeps no state beyond the shared class logger.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

namespace BrariVan.Synapse.Client
{
    internal static class TaskExtensions
    {
        /// <summary>
        /// Class-level logger, used when no logger is passed in: by the parameterless
        /// IgnoreContinuation and by WithWaitCancellationCore for the task it stops awaiting.
        /// </summary>
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        public static Task<T> LogWarnAndIgnoreExceptions<T>(this Task<T> task, ILog log, string logMessageFormat, params object[] logArgs)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log", "[NullGuard] log is null.");
            }
            if (logMessageFormat == null)
            {
                throw new ArgumentNullException("logMessageFormat", "[NullGuard] logMessageFormat is null.");
            }
            if (logArgs == null)
            {
                throw new ArgumentNullException("logArgs", "[NullGuard] logArgs is null.");
            }
            // The continuation runs inline on whichever thread completes the task, with no
            // cancellation token, so it always runs, whatever the task's outcome. The returned
            // task completes successfully unless it is passing through a result.
            return task.ContinueWith((Task<T> t) =>
            {
                if (t.IsCanceled)
                {
                    log.WarnFormat("Ignoring cancellation in task. " + logMessageFormat, logArgs);
                    // A canceled task yields default(T) instead of a canceled result, e.g. 0 for
                    // int or null for a reference type.
                    return default(T);
                }
                if (t.Exception != null)
                {
                    // Reading t.Exception marks the fault as observed. Handle calls the delegate
                    // once per inner exception, and because every call returns true nothing is
                    // rethrown.
                    t.Exception.Handle(delegate (Exception e)
                   {
                       log.WarnFormat("Ignoring exception in task. " + logMessageFormat, e, logArgs);
                       return true;
                   });
                    return default(T);
                }
                // Only reached when the task ran to completion, so Result does not block or throw
                // here.
                return t.Result;
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static Task<T> LogAndIgnoreExceptions<T>(this Task<T> task, ILog log, string logMessageFormat, params object[] logArgs)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log", "[NullGuard] log is null.");
            }
            if (logMessageFormat == null)
            {
                throw new ArgumentNullException("logMessageFormat", "[NullGuard] logMessageFormat is null.");
            }
            if (logArgs == null)
            {
                throw new ArgumentNullException("logArgs", "[NullGuard] logArgs is null.");
            }
            // Same shape as LogWarnAndIgnoreExceptions, except that faults are logged at error
            // level; cancellation is still logged as a warning.
            return task.ContinueWith((Task<T> t) =>
            {
                if (t.IsCanceled)
                {
                    log.WarnFormat("Ignoring cancellation in task. " + logMessageFormat, logArgs);
                    return default(T);
                }
                if (t.Exception != null)
                {
                    t.Exception.Handle(delegate (Exception e)
                   {
                       log.ErrorFormat("Ignoring exception in task. " + logMessageFormat, e, logArgs);
                       return true;
                   });
                    return default(T);
                }
                return t.Result;
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static Task LogWarnAndIgnoreExceptions(this Task task, ILog log, string logMessageFormat, params object[] logArgs)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log", "[NullGuard] log is null.");
            }
            if (logMessageFormat == null)
            {
                throw new ArgumentNullException("logMessageFormat", "[NullGuard] logMessageFormat is null.");
            }
            if (logArgs == null)
            {
                throw new ArgumentNullException("logArgs", "[NullGuard] logArgs is null.");
            }
            // ToGenericTask<int> gives the plain task a Task<int> form so the generic overload can
            // be reused; callers see only the completion, never the dummy 0 result.
            Task<int> result = ToGenericTask<int>(task).LogWarnAndIgnoreExceptions(log, logMessageFormat, logArgs);
            if (result != null)
            {
                return result;
            }
            InvalidOperationException ex = new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskExtensions::LogWarnAndIgnoreExceptions(System.Threading.Tasks.Task,Common.Logging.ILog,System.String,System.Object[])' is null.");
            throw ex;
        }

        public static Task LogAndIgnoreExceptions(this Task task, ILog log, string logMessageFormat, params object[] logArgs)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log", "[NullGuard] log is null.");
            }
            if (logMessageFormat == null)
            {
                throw new ArgumentNullException("logMessageFormat", "[NullGuard] logMessageFormat is null.");
            }
            if (logArgs == null)
            {
                throw new ArgumentNullException("logArgs", "[NullGuard] logArgs is null.");
            }
            // Same reuse as the warning variant; the returned Task<int> completes once logging is
            // done and never faults or cancels.
            Task<int> result = ToGenericTask<int>(task).LogAndIgnoreExceptions(log, logMessageFormat, logArgs);
            if (result != null)
            {
                return result;
            }
            InvalidOperationException ex = new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskExtensions::LogAndIgnoreExceptions(System.Threading.Tasks.Task,Common.Logging.ILog,System.String,System.Object[])' is null.");
            throw ex;
        }

        public static void IgnoreContinuation(this Task task, ILog log, string format, params object[] args)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log", "[NullGuard] log is null.");
            }
            if (format == null)
            {
                throw new ArgumentNullException("format", "[NullGuard] format is null.");
            }
            if (args == null)
            {
                throw new ArgumentNullException("args", "[NullGuard] args is null.");
            }
            // The returned task is dropped: the caller neither waits nor sees failures, which
            // reach only the log, faults at error level and cancellation as a warning.
            task.LogAndIgnoreExceptions(log, format, args);
        }

        public static void IgnoreContinuation(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            // No format arguments are passed, so logArgs is an empty array and the non-null check
            // in LogAndIgnoreExceptions passes.
            task.LogAndIgnoreExceptions(Log, "Ignoring exception in non-awaited task");
        }

        public static Task<T> WithWaitCancellation<T>(this Task<T> task, CancellationToken cancellationToken, Action<Task> cancellationAction = null)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            return WithWaitCancellationCore(task, cancellationToken, cancellationAction);
        }

        /// <summary>
        /// Awaits task but gives up as soon as cancellationToken fires, throwing
        /// OperationCanceledException. The original task keeps running, and any later fault is
        /// logged instead of going unobserved.
        /// </summary>
        private static async Task<T> WithWaitCancellationCore<T>(Task<T> task, CancellationToken cancellationToken, Action<Task> cancellationAction)
        {
            TaskCompletionSource cancellationCompletionSource = new TaskCompletionSource();
            // If the token is already canceled, Register runs the callback at once, so
            // cancellationAction sees the task before the race below starts. The action runs
            // before the completion source is set, so it has finished by the time the waiter
            // wakes.
            IDisposable registration = cancellationToken.Register(delegate
           {
               if (cancellationAction != null)
               {
                   cancellationAction(task);
               }
               cancellationCompletionSource.TrySetResult();
           });
            try
            {
                // Whichever task finishes first wins. When the original task wins, awaiting it
                // again passes on its own result, exception or cancellation unchanged.
                if (object.ReferenceEquals(await TaskEx.WhenAny(task, cancellationCompletionSource.Task), task))
                {
                    return await task;
                }
                // After this point nobody awaits the original task, so a logging continuation is
                // attached to observe its eventual fault.
                IgnoreContinuation(task, Log, "Swallow exceptions of a task since it isn't awaited anymore");
                throw new OperationCanceledException(cancellationToken);
            }
            finally
            {
                // Disposing the registration in every exit path stops the callback, and with it
                // cancellationAction, from running after this method has returned on a long-lived
                // token.
                registration.Dispose();
            }
        }

        public static Task WithWaitCancellation(this Task task, CancellationToken cancellationToken, Action<Task> cancellationAction = null)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            // The plain task is converted to Task<int> so the generic race can be reused; on
            // success the returned task carries an unused 0 result.
            return task.ToGenericTask<int>().WithWaitCancellation(cancellationToken, cancellationAction);
        }

        public static void TryCompleteFromCompletedTaskWithBackgroundContinuations(this TaskCompletionSource tcs, Task task)
        {
            if (tcs == null)
            {
                throw new ArgumentNullException("tcs", "[NullGuard] tcs is null.");
            }
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            // The task must already be finished: this method copies an outcome and never waits for
            // one.
            if (task == null || !task.IsCompleted)
            {
                throw new ArgumentException("Completed task expected", "task");
            }
            if (task.IsFaulted)
            {
                // Passing the inner exceptions rather than the AggregateException keeps them from
                // being wrapped a second time in tcs.Task.
                tcs.TrySetExceptionWithBackgroundContinuations((System.Collections.Generic.IEnumerable<Exception>)task.Exception.InnerExceptions);
            }
            else if (task.IsCanceled)
            {
                tcs.TrySetCanceledWithBackgroundContinuations();
            }
            else
            {
                // The success case does not call TrySetResult on the caller's thread: it schedules
                // the call on the thread pool, so tcs.Task's continuations run there. If tcs is
                // already complete, TrySetResult leaves it unchanged, and any fault of the
                // scheduled work is logged.
                System.Threading.Tasks.Task.Factory.ScheduleOnThreadPool(() => tcs.TrySetResult()).IgnoreContinuation();
            }
        }

        public static T SuppressUnhandledExceptions<T>(this T task) where T : Task
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            // Reading and handling every inner exception marks the fault as observed, so it is not
            // reported as unobserved. The task itself still faults for anyone who awaits it, and
            // it is returned unchanged so calls can be chained.
            task.ContinueWith((Task t) =>
            {
                if (t.Exception != null)
                {
                    t.Exception.Handle((Exception _) => true);
                }
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).IgnoreContinuation();
            T result = task;
            if (result == null)
            {
                InvalidOperationException ex = new InvalidOperationException("[NullGuard] Return value of method 'T BrariVan.Synapse.Client.TaskExtensions::SuppressUnhandledExceptions(T)' is null.");
                throw ex;
            }
            return result;
        }

        public static Task SynchronouslyContinueWith(this Task task, Action<Task> action)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action", "[NullGuard] action is null.");
            }
            // Returning t from the continuation and unwrapping it gives a result that finishes the
            // way the original task did, but only after action has run. If action throws, the
            // result faults with action's exception instead.
            Task result = task.ContinueWith((Func<Task, Task>)delegate (Task t)
           {
               action(t);
               return t;
           }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).Unwrap(TaskScheduler.Default);
            if (result != null)
            {
                return result;
            }
            InvalidOperationException ex = new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskExtensions::SynchronouslyContinueWith(System.Threading.Tasks.Task,System.Action`1<System.Threading.Tasks.Task>)' is null.");
            throw ex;
        }

        public static Task<T> WithBackgroundContinuations<T>(this Task<T> task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            // With TaskContinuationOptions.None the continuation is queued to the default
            // scheduler rather than run inline. WaitAndUnwrapException does not block, since the
            // task is already complete; it rethrows the original exception unwrapped, so the
            // returned task carries the original outcome.
            Task<T> result = task.ContinueWith((Task<T> t) => t.WaitAndUnwrapException(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            if (result != null)
            {
                return result;
            }
            InvalidOperationException ex = new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskExtensions::WithBackgroundContinuations(System.Threading.Tasks.Task`1<T>)' is null.");
            throw ex;
        }

        public static Task WithBackgroundContinuations(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task", "[NullGuard] task is null.");
            }
            // Non-generic form of the same thread-pool hop; on success the returned task has no
            // value, and a fault of t is rethrown inside the continuation.
            Task result = task.ContinueWith((Task t) =>
            {
                t.WaitAndUnwrapException();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            if (result != null)
            {
                return result;
            }
            InvalidOperationException ex = new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskExtensions::WithBackgroundContinuations(System.Threading.Tasks.Task)' is null.");
            throw ex;
        }

        /// <summary>
        /// Mirrors a plain task's outcome in a Task&lt;T&gt;. Faults are copied as their inner
        /// exceptions, cancellation as cancellation, and success as default(T), e.g. 0 when T is
        /// int. Callers check task for null before calling.
        /// </summary>
        private static Task<T> ToGenericTask<T>(this Task task)
        {
            TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
            // The continuation runs inline, so the copy completes as soon as the source does, with
            // no extra scheduling.
            task.ContinueWith((Task t) =>
            {
                if (t.IsFaulted)
                {
                    tcs.TrySetException((System.Collections.Generic.IEnumerable<Exception>)t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(default(T));
                }
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return tcs.Task;
        }
    }
}
