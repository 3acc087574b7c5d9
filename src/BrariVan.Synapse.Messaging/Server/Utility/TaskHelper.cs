using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using JetBrains.Annotations;

#pragma warning disable CA1031,CS4014
namespace BrariVan.Synapse.Messaging.Server.Utility
{
    /// <summary>
    ///     A class that provides interconversion between the TAP and the Observable world
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        ///     Represents a task that has already ran to completion.
        /// </summary>
        [NotNull]
        public static readonly Task CompletedTask = new object().ToCompletedTask();

        /// <summary>
        ///     Represents a task that has already completed with <c>true</c>.
        /// </summary>
        [NotNull]
        public static readonly Task<bool> TrueTask = true.ToCompletedTask();

        private static readonly ILog Log = LogManager.GetLogger(typeof(TaskHelper));

        [NotNull]
        private static readonly ConcurrentDictionary<Task, object> RunningTasks = new ConcurrentDictionary<Task, object>();

        /// <summary>
        /// Counts how many EnableThreadPoolTaskTracking handles are open; tracking stays on while
        /// any one of them is still undisposed.
        /// </summary>
        private static int threadPoolTaskTrackingCounter;

        /// <summary>
        /// Indicates whether the tracking of iasks scheduled to ThreadPool is enabled or not.
        /// </summary>
        public static bool ThreadPoolTaskTrackingEnabled => threadPoolTaskTrackingCounter != 0;

        /// <summary>
        ///     Determines whether the <paramref name="task" /> is in a terminal state
        /// </summary>
        /// <param name="task">The task.</param>
        /// <returns><c>true</c> if the task is in a terminal state; otherwise, <c>false</c></returns>
        public static bool IsInTerminalState(this Task task)
        {
            // IsCompleted is already true for canceled and faulted tasks, so the other two checks
            // add nothing to the result.
            return task.IsCompleted || task.IsCanceled || task.IsFaulted;
        }

        [NotNull]
        public static IObserver<T> AsObserver<T>(this TaskCompletionSource<T> completion)
        {
            // Only the first OnNext sets the result; a later OnCompleted then does nothing, but
            // OnCompleted with no item cancels the task.
            return Observer.Create<T>(
                item => { completion.TrySetResult(item); },
                exception => { completion.TrySetException(exception); },
                () => { completion.TrySetCanceled(); });
        }

        /// <summary>
        ///     Spin wait predicate until it will return false
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <param name="period">The period - when predicate returned true awaits that time and repeat</param>
        /// <param name="token">Ability to cancel delay wit hcancellation token</param>
        /// <returns>The task which represent all waiting period and all predicate execution times</returns>
        public static async Task SpinWhile([NotNull] Func<CancellationToken, Task<bool>> predicate, TimeSpan period, CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();

            // The predicate runs right away with no delay first; the delay comes only after a true
            // result.
            var r = predicate.Invoke(token);
            token.ThrowIfCancellationRequested();
            while (await r)
            {
                // A cancel during the delay ends the loop with TaskCanceledException, not
                // OperationCanceledException.
                await Task.Delay(period, token);
                r = predicate.Invoke(token);
                token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Utility method to ignore the <see cref="TaskCanceledException"/>
        /// </summary>
        /// <param name="task">The task.</param>
        /// <returns>The task awaitable to check for its exception is thrown or not </returns>
        public static async Task IgnoreCancellationException(this Task task)
        {
            try
            {
                await task;
            }
            catch (TaskCanceledException exception)
            {
                Log.Trace("Ignoring cancellation exception", exception);
            }
        }

        /// <summary>
        /// Enables the thread pool task tracking.
        /// </summary>
        /// <returns>Disposable instance for disabling the tracking</returns>
        [NotNull]
        public static IDisposable EnableThreadPoolTaskTracking()
        {
            Interlocked.Increment(ref threadPoolTaskTrackingCounter);
            // Each handle should be disposed once only; disposing it twice decrements twice and
            // can turn tracking off while another holder still needs it.
            return Disposable.Create(
                () => { Interlocked.Decrement(ref threadPoolTaskTrackingCounter); });
        }

        /// <summary>
        /// Waits for all tasks scheduled to thread pool to complete their execution.
        /// </summary>
        /// <returns>
        /// Asynchronous operation.
        /// </returns>
        /// <exception cref="InvalidOperationException">Thread pool task tracking disabled.</exception>
        [NotNull]
        public static async Task WhenAllThreadPoolTasks()
        {
            if (!ThreadPoolTaskTrackingEnabled)
            {
                throw new InvalidOperationException(
                    "Cannot await completion of all tasks because thread pool task tracking disabled. "
                    + "It can be enabled using property ThreadPoolTaskTrackingEnabled or method EnableThreadPoolTaskTracking().");
            }

            Task[] tasks;
            // Runs again because awaited tasks can schedule more thread pool work; it ends only
            // when a snapshot finds no running task.
            while ((tasks = GetRunningTasks()).Length != 0)
            {
                Log.TraceFormat("Awaiting {0} tasks to complete their execution", tasks.Length);
                // If a tracked task faulted, WhenAll rethrows and the wait ends early.
                await Task.WhenAll(tasks);
            }
        }

        [NotNull]
        public static Task<T> RegisterRunningThreadPoolTask<T>([NotNull] Task<T> task)
        {
            if (!ThreadPoolTaskTrackingEnabled)
            {
                return task;
            }

            Log.TraceFormat("Task {0} scheduled to thread pool", task.Id);

            // The task is added before the continuation is attached, so a task that has already
            // finished is still removed by it.
            RunningTasks[task] = null;

            // The continuation is what the caller sees; unwrapped, it ends as the original task
            // did, with its result, its own exception or canceled.
            var result = task.ContinueWith(
                t =>
                    {
                        Log.TraceFormat("Task {0} has completed execution with status = {1}", t.Id, t.Status);
                        object ignore;
                        // The original task, not the continuation, is the key, so it is removed
                        // exactly once when it finishes.
                        RunningTasks.TryRemove(t, out ignore);
                        return t;
                    }).Unwrap();

            return result;
        }

        /// <summary>
        /// Ignores awaiting task with logging
        /// </summary>
        /// <param name="task">The task.</param>
        public static void IgnoreAwait([CanBeNull] this Task task)
        {
            if (task == null)
            {
                return;
            }

            // Faults from the task are logged under this class's logger and never observed by the
            // caller.
            LogAndIgnoreExceptions(task, Log, "Unhandled exception in non-awaiting task");
        }

        public static void IgnoreAwait([NotNull] this Task task, [NotNull] ILog log, [NotNull] string messageFormat, [NotNull] params object[] messageArgs)
        {
            LogAndIgnoreExceptions(task, log, messageFormat, messageArgs);
        }

        /// <summary>
        ///     Creates the completed task from result.
        /// </summary>
        /// <typeparam name="TResult">Type of the task result</typeparam>
        /// <param name="result">The result.</param>
        /// <returns>
        ///     Already completed task
        /// </returns>
        [NotNull]
        public static Task<TResult> ToCompletedTask<TResult>(this TResult result)
        {
            return Task.FromResult(result);
        }

        /// <summary>
        ///     Extension method to create a completed faulted task from exception
        /// </summary>
        /// <typeparam name="TResult">The type of the task result type parameter.</typeparam>
        /// <param name="ex">The exception which would be used as an indication of the problem.</param>
        /// <returns>
        ///     Already faulted task with <paramref name="ex" />
        /// </returns>
        [NotNull]
        [UsedImplicitly]
        public static Task<TResult> ToFaultedTask<TResult>(this System.Exception ex)
        {
            var tcs = new TaskCompletionSource<TResult>();
            tcs.SetException(ex);

            return tcs.Task;
        }

        /// <summary>
        ///     Extension method to create a completed faulted task from exception
        /// </summary>
        /// <param name="ex">The exception which would be used as an indication of the problem.</param>
        /// <returns>
        ///     Already faulted task with <paramref name="ex" />
        /// </returns>
        [NotNull]
        [UsedImplicitly]
        public static Task ToFaultedTask(this System.Exception ex)
        {
            return ToFaultedTask<object>(ex);
        }

        /// <summary>
        ///     Creates a task that has already completed with <paramref name="result" />.
        /// </summary>
        [NotNull]
        public static Task<TResult> FromResult<TResult>(TResult result)
        {
            return result.ToCompletedTask();
        }

        /// <summary>
        ///     Creates a task that has already faulted with <paramref name="ex" />.
        /// </summary>
        [NotNull]
        public static Task FromException(System.Exception ex)
        {
            return ex.ToFaultedTask();
        }

        /// <summary>
        ///     Ensures <paramref name="taskFunc" /> will run on ThreadPool and return the task
        /// </summary>
        /// <param name="taskFunc">The function which creates task to be run on ThreadPool.</param>
        /// <param name="cancellationToken"> The cancellation Token. </param>
        /// <returns>
        ///     Task which represent execution of <paramref name="taskFunc" />
        /// </returns>
        public static Task ScheduleOnThreadPool(Func<Task> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Unwrap makes the returned task stand for the inner task's whole run, not just the
            // call to taskFunc.
            return ScheduleOnThreadPool<Task>(taskFunc, cancellationToken).Unwrap();
        }

        /// <summary>
        ///     Ensures <paramref name="taskFunc" /> will run on ThreadPool and return the task
        /// </summary>
        /// <typeparam name="TResult">The type of the task result.</typeparam>
        /// <param name="taskFunc">The function which creates task to be run on ThreadPool.</param>
        /// <param name="cancellationToken"> The cancellation Token. </param>
        /// <returns>
        ///     Task which represent execution of <paramref name="taskFunc" />
        /// </returns>
        public static Task<TResult> ScheduleOnThreadPool<TResult>(Func<Task<TResult>> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ScheduleOnThreadPool<Task<TResult>>(taskFunc, cancellationToken).Unwrap();
        }

        /// <summary>
        ///     Ensures <paramref name="action" /> will run on ThreadPool
        /// </summary>
        /// <param name="action">The action which would be executed on thread pool thread.</param>
        /// <param name="cancellationToken"> The cancellation Token. </param>
        /// <returns>
        ///     Task which represent <paramref name="action" /> execution
        /// </returns>
        public static Task ScheduleOnThreadPool(Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Wraps the action as a bool function so it can reuse the tracked generic overload.
            return ScheduleOnThreadPool(() => { action(); return true; }, cancellationToken);
        }

        /// <summary>
        ///     Ensures <paramref name="func" /> will run on ThreadPool
        /// </summary>
        /// <typeparam name="TResult">Type parameter requirement.</typeparam>
        /// <param name="func">The function which would be executed on thread pool thread.</param>
        /// <param name="cancellationToken"> The cancellation Token. </param>
        /// <returns>
        ///     Task which represent this execution
        /// </returns>
        public static Task<TResult> ScheduleOnThreadPool<TResult>(Func<TResult> func, CancellationToken cancellationToken = default(CancellationToken))
        {
            // With no synchronization context the caller is taken to be on the pool already, so
            // the task gets no fairness hint; otherwise it is queued with PreferFairness.
            var creationOptions = IsThreadPool() ? TaskCreationOptions.None : TaskCreationOptions.PreferFairness;

            var task = Task.Factory.StartNew(
                func,
                cancellationToken,
                creationOptions,
                TaskScheduler.Default);

            return RegisterRunningThreadPoolTask(task);
        }

        [NotNull]
        public static Task LogAndIgnoreExceptions([NotNull] this Task task, [NotNull] ILog log, [NotNull] string message, [NotNull] params object[] logArgs)
        {
            return task.ContinueWith(
                t =>
                {
                    // A canceled task has no Exception, so it passes through here as a normal
                    // success.
                    if (t.Exception == null)
                    {
                        return;
                    }

                    // Every inner exception is logged and handled, so the returned task always
                    // completes without a fault.
                    t.Exception.Handle(
                        e =>
                        {
                            // The exception goes in as the first format argument, before logArgs.
                            log.ErrorFormat(message, e, logArgs);
                            return true;
                        });
                },
                TaskContinuationOptions.ExecuteSynchronously);
        }

        [NotNull]
        public static Task<T> LogAndIgnoreExceptions<T>([NotNull] this Task<T> task, [NotNull] ILog log, [NotNull] string message, [NotNull] params object[] logArgs)
        {
            return task.ContinueWith(
                t =>
                {
                    // Reading Result on a canceled task throws here, so a canceled input gives a
                    // faulted result.
                    if (t.Exception == null)
                    {
                        return t.Result;
                    }

                    t.Exception.Handle(
                        e =>
                        {
                            log.ErrorFormat(message, e, logArgs);
                            return true;
                        });

                    // On a fault the caller gets default(T), for example null or 0, instead of an
                    // exception.
                    return default(T);
                },
                TaskContinuationOptions.ExecuteSynchronously);
        }

        private static bool IsThreadPool()
        {
            return SynchronizationContext.Current == null;
        }

        private static Task[] GetRunningTasks()
        {
            // Tasks that faulted or were canceled stay in this list until their continuation
            // removes them.
            return RunningTasks.Keys.ToArray().Where(t => t.Status != TaskStatus.RanToCompletion).ToArray();
        }
    }
}
