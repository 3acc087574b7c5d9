/*
 * Extensions for task outcomes: logging and swallowing faults, abandoning a wait when a token is
 * canceled, copying an outcome into a TaskCompletionSource, and moving continuations off the
 * completing thread. The logging methods attach a continuation that turns a fault or cancellation
 * into a successful task with default(T). Non-generic tasks are bridged to Task<int> by
 * ToGenericTask so they reuse the generic versions. Continuations use CancellationToken.None and
 * TaskScheduler.Default, so they always run and ignore the caller's TaskScheduler.Current.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using JetBrains.Annotations;

using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

namespace BrariVan.Synapse.Client
{
    public static class TaskExtensions
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TaskExtensions));

        [CanBeNull]
        public static Task<T> LogWarnAndIgnoreExceptions<T>(this Task<T> task,
                                                            ILog log,
                                                            string logMessageFormat,
                                                            params object[] logArgs)
        {
            // The returned task always runs to completion, with the original result on success or
            // with default(T) after logging; ExecuteSynchronously runs this check on the thread
            // that completed task.
            return task.ContinueWith(t =>
                                     {
                                         if (t.IsCanceled)
                                         {
                                             log.WarnFormat("Ignoring cancellation in task. " + logMessageFormat, logArgs);
                                             return default(T);
                                         }

                                         if (t.Exception == null)
                                         {
                                             return t.Result;
                                         }

                                         // A predicate returning true marks every inner exception
                                         // handled, so nothing is rethrown and the fault counts as
                                         // observed; a Task<int> faulted with two exceptions logs
                                         // two warnings and yields 0.
                                         t.Exception.Handle(e =>
                                                            {
                                                                log.WarnFormat("Ignoring exception in task. "
                                                                                   + logMessageFormat,
                                                                               e,
                                                                               logArgs);
                                                                return true;
                                                            });
                                         return default(T);
                                     },
                       CancellationToken.None,
                       TaskContinuationOptions.ExecuteSynchronously,
                       TaskScheduler.Default);
        }

        /// <summary>
        /// Same flow as LogWarnAndIgnoreExceptions except that faults are logged at Error level;
        /// cancellation is still a warning.
        /// </summary>
        [CanBeNull]
        public static Task<T> LogAndIgnoreExceptions<T>(this Task<T> task,
                                                        ILog log,
                                                        string logMessageFormat,
                                                        params object[] logArgs)
        {
            return task.ContinueWith(t =>
                                     {
                                         if (t.IsCanceled)
                                         {
                                             log.WarnFormat("Ignoring cancellation in task. " + logMessageFormat, logArgs);
                                             return default(T);
                                         }

                                         if (t.Exception == null)
                                         {
                                             return t.Result;
                                         }

                                         t.Exception.Handle(e =>
                                                            {
                                                                log.ErrorFormat("Ignoring exception in task. "
                                                                                    + logMessageFormat,
                                                                                e,
                                                                                logArgs);
                                                                return true;
                                                            });
                                         return default(T);
                                     },
                       CancellationToken.None,
                       TaskContinuationOptions.ExecuteSynchronously,
                       TaskScheduler.Default);
        }

        public static Task LogWarnAndIgnoreExceptions(this Task task,
                                                      ILog log,
                                                      string logMessageFormat,
                                                      params object[] logArgs)
        {
            // The bridged task's int result is always 0 and is dropped by returning it as a plain
            // Task.
            return task.ToGenericTask<int>().LogWarnAndIgnoreExceptions(log, logMessageFormat, logArgs);
        }

        public static Task LogAndIgnoreExceptions(this Task task,
                                                  ILog log,
                                                  string logMessageFormat,
                                                  params object[] logArgs)
        {
            return task.ToGenericTask<int>().LogAndIgnoreExceptions(log, logMessageFormat, logArgs);
        }

        /// <summary>
        /// Fire-and-forget: the logging continuation's task is dropped, so nobody can wait for it,
        /// and faults are logged at Error level.
        /// </summary>
        public static void IgnoreContinuation(this Task task, ILog log, string format, params object[] args)
        {
            LogAndIgnoreExceptions(task, log, format, args);
        }

        public static void IgnoreContinuation(this Task task)
        {
            LogAndIgnoreExceptions(task, Log, "Ignoring exception in non-awaited task");
        }

        /// <summary>
        /// Races task against a TaskCompletionSource completed by the token's registration. If task
        /// wins, its result or exception comes back as usual. If the token wins, cancellationAction
        /// receives the still-running task, its later faults are logged and swallowed, and
        /// OperationCanceledException carrying the token is thrown.
        /// </summary>
        [CanBeNull]
        public static async Task<T> WithWaitCancellation<T>(this Task<T> task,
                                                            CancellationToken cancellationToken,
                                                            [CanBeNull] Action<Task> cancellationAction = null)
        {
            var cancellationCompletionSource = new TaskCompletionSource();
            // With an already canceled token, Register runs the callback synchronously, so the
            // cancellation side is complete before the race; disposing the registration afterwards
            // stops the callback from firing later.
            using (cancellationToken.Register(() =>
                                              {
                                                  if (cancellationAction != null)
                                                  {
                                                      cancellationAction(task);
                                                  }
                                                  cancellationCompletionSource.TrySetResult();
                                              }))
            {
                Task completedTask = await Task.WhenAny(task, cancellationCompletionSource.Task);
                if (task == completedTask)
                {
                    return await task;
                }

                task.IgnoreContinuation(Log, "Swallow exceptions of a task since it isn't awaited anymore");
                throw new OperationCanceledException(cancellationToken);
            }
        }

        public static async Task WithWaitCancellation(this Task task,
                                                      CancellationToken cancellationToken,
                                                      [CanBeNull] Action<Task> cancellationAction = null)
        {
            // Awaiting the bridged task rethrows task's fault or cancellation, but
            // cancellationAction receives the bridged task, not the original.
            await task.ToGenericTask<int>().WithWaitCancellation(cancellationToken, cancellationAction);
        }

        /// <summary>
        /// Copies an already completed task's outcome into tcs; a null or unfinished task throws
        /// ArgumentException, and the Try calls leave an already completed tcs unchanged.
        /// </summary>
        public static void TryCompleteFromCompletedTaskWithBackgroundContinuations(this TaskCompletionSource tcs,
                                                                                   Task task)
        {
            if (task == null || !task.IsCompleted)
            {
                throw new ArgumentException("Completed task expected", "task");
            }

            if (task.IsFaulted)
            {
                // InnerExceptions keeps the original exceptions instead of nesting the
                // AggregateException.
                tcs.TrySetExceptionWithBackgroundContinuations(task.Exception.InnerExceptions);
            }
            else if (task.IsCanceled)
            {
                tcs.TrySetCanceledWithBackgroundContinuations();
            }
            else
            {
                // TrySetResult runs from a pool work item, so continuations tcs runs synchronously
                // execute on that pool thread, not the caller's.
                Task.Factory.ScheduleOnThreadPool(() => tcs.TrySetResult())
                    .IgnoreContinuation();
            }
        }

        /// <summary>
        /// Handling any fault in a continuation keeps it from being reported as unobserved; the
        /// same task is returned and still ends faulted for awaiters.
        /// </summary>
        public static T SuppressUnhandledExceptions<T>(this T task) where T : Task
        {
            task.ContinueWith(t =>
                              {
                                  if (t.Exception != null)
                                  {
                                      t.Exception.Handle(_ => true);
                                  }
                              },
                              CancellationToken.None,
                              TaskContinuationOptions.ExecuteSynchronously,
                              TaskScheduler.Default)
                .IgnoreContinuation();

            return task;
        }

        public static Task SynchronouslyContinueWith(this Task task, Action<Task> action)
        {
            // action runs for every outcome on the completing thread; returning t lets Unwrap
            // mirror the original outcome, unless action throws, which faults the result with that
            // exception.
            return ThreadingExtensions.Unwrap(task.ContinueWith(t =>
                                                                {
                                                                    action(t);
                                                                    return t;
                                                                },
                                                                CancellationToken.None,
                                                                TaskContinuationOptions.ExecuteSynchronously,
                                                                TaskScheduler.Default),
                                              TaskScheduler.Default);
        }

        public static Task<T> WithBackgroundContinuations<T>(this Task<T> task)
        {
            // TaskContinuationOptions.None lets this continuation run as its own pool work item
            // rather than inline; WaitAndUnwrapException passes the same result or original
            // exception on, so the returned task's continuations run off the thread that completed
            // task.
            return task.ContinueWith(t => t.WaitAndUnwrapException(),
                                     CancellationToken.None,
                                     TaskContinuationOptions.None,
                                     TaskScheduler.Default);
        }

        public static Task WithBackgroundContinuations(this Task task)
        {
            return task.ContinueWith(t => t.WaitAndUnwrapException(),
                                     CancellationToken.None,
                                     TaskContinuationOptions.None,
                                     TaskScheduler.Default);
        }

        [CanBeNull]
        private static Task<T> ToGenericTask<T>(this Task task)
        {
            // A fault passes its inner exceptions on, cancellation stays cancellation, and success
            // becomes default(T).
            var tcs = new TaskCompletionSource<T>();
            task.ContinueWith(t =>
                              {
                                  if (t.IsFaulted)
                                  {
                                      tcs.TrySetException(t.Exception.InnerExceptions);
                                  }
                                  else if (t.IsCanceled)
                                  {
                                      tcs.TrySetCanceled();
                                  }
                                  else
                                  {
                                      tcs.TrySetResult(default(T));
                                  }
                              },
                              CancellationToken.None,
                              TaskContinuationOptions.ExecuteSynchronously,
                              TaskScheduler.Default);
            return tcs.Task;
        }
    }
}
