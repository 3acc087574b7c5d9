/*
 * Runs delegates on the thread pool or on the scheduler exposed as
 * ThreadContext.MainTaskScheduler, and runs them inline when the caller is already on the matching
 * thread. It also reshapes task outcomes: logging or suppressing faults, ignoring cancellation,
 * timeouts, abandoning a wait on a token, converting to the APM pattern, and combining tasks.
 * Scheduled work and continuations go through RegisterRunningThreadPoolTask, which adds them to
 * every live TaskTracker in the shared TrackingRequests set. A tracker records tasks from its
 * creation until it is disposed, and can await all of them under a time limit. Non-generic tasks
 * are bridged to Task<int> or Task<bool> through ToGenericTask so that one generic implementation
 * serves both shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation;

public static class TaskHelper
    {
        /// <summary>
        /// Class-wide logger used by the default IgnoreAwait overload, WithWaitCancellation,
        /// TimeoutAfter, EndAsyncResultTask and the tracker's trace output.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof (TaskHelper));
        /// <summary>
        /// Live trackers: a TaskTracker adds itself in its constructor and removes itself in
        /// Dispose; every access locks on the set itself.
        /// </summary>
        private static readonly HashSet<TaskTracker> TrackingRequests = new HashSet<TaskTracker>();

        /// <summary>
        /// The tracker is already registered when this returns, so only tasks registered after this
        /// call are recorded; disposing it stops recording.
        /// </summary>
        public static ITaskTracker EnableThreadPoolTaskTracking()
        {
            return new TaskTracker();
        }

        private static Task RegisterRunningThreadPoolTask(Task task)
        {
            TaskTracker[] requests;

            // Copies the set under the lock so that trackers created or disposed on other threads
            // cannot change it during enumeration, and so that each tracker's own lock is taken
            // without holding this one.
            lock (TrackingRequests)
            {
                requests = TrackingRequests.ToArray();
            }

            requests.ForEach(x => { x.Add(task); });

            return task;
        }

        /// <summary>
        /// Same registration as the non-generic overload, but it keeps the Task&lt;T&gt; type so
        /// callers can return the registered task directly.
        /// </summary>
        private static Task<T> RegisterRunningThreadPoolTask<T>(Task<T> task)
        {
            TaskTracker[] requests;

            lock (TrackingRequests)
            {
                requests = TrackingRequests.ToArray();
            }

            requests.ForEach(x => { x.Add(task); });

            return task;
        }

        /// <summary>
        /// A null task is tolerated here; otherwise a logging continuation is attached and the
        /// returned task is dropped.
        /// </summary>
        public static void IgnoreAwait(this Task task)
        {
            if (task != null)
            {
                task.LogAndIgnoreExceptions(Log, "Unhandled exception in non-awaiting task");
            }
        }

        /// <summary>
        /// Same as above but with the caller's logger and message format; there is no null check on
        /// this overload.
        /// </summary>
        public static void IgnoreAwait(this Task task, ILog log, string messageFormat, params object[] messageArgs)
        {
            task.LogAndIgnoreExceptions(log, messageFormat, messageArgs);
        }

        /// <summary>
        /// Wraps a value that was computed inline so the inline paths of RunOnThreadPool and
        /// RunInMainContext can return a task like the scheduled paths do.
        /// </summary>
        private static Task<TResult> ToCompletedTask<TResult>(this TResult result)
        {
            return Task.FromResult(result);
        }

        public static Task ScheduleInMainContext(this Func<Task> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Adapts the async delegate to one that returns a dummy true, so the generic overload
            // does the scheduling; the returned Task hides the bool.
            return ScheduleInMainContext<bool>(async () =>
            {
                await taskFunc();
                return true;
            }, cancellationToken);
        }

        public static Task<TResult> ScheduleInMainContext<TResult>(this Func<Task<TResult>> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
        {
            // StartNew with an async delegate yields Task<Task<TResult>>; Unwrap gives a task that
            // completes when the inner async work finishes, not when the delegate first yields.
            // The token only stops the delegate from starting if it is canceled before the
            // scheduler runs it.
            var task = Task.Factory.StartNew(taskFunc, cancellationToken, TaskCreationOptions.None, ThreadContext.MainTaskScheduler);
            return RegisterRunningThreadPoolTask(task.Unwrap());
        }

        public static Task ScheduleInMainContext(this Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ScheduleInMainContext<bool>(() =>
            {
                action();
                return true;
            }, cancellationToken);
        }

        public static Task<TResult> ScheduleInMainContext<TResult>(this Func<TResult> func, CancellationToken cancellationToken = default(CancellationToken))
        {
            var task = Task.Factory.StartNew(func, cancellationToken, TaskCreationOptions.None, ThreadContext.MainTaskScheduler);
            // The delegate returns its value synchronously, so the StartNew task already carries
            // the result and needs no Unwrap.
            return RegisterRunningThreadPoolTask(task);
        }

        public static Task RunOnThreadPool(this Func<Task> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
        {
            // On a pool thread the delegate is invoked directly, and its task is returned without
            // being registered with trackers. A delegate that is not async and throws before
            // returning a task throws to the caller instead of faulting a task.
            return !ThreadContext.IsThreadPool() ? ScheduleOnThreadPool(taskFunc, cancellationToken) : taskFunc();
        }

        public static Task ScheduleOnThreadPool(Func<Task> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Unlike RunOnThreadPool, this always queues a new work item, even when the caller is
            // already on a pool thread.
            return ScheduleOnThreadPool<bool>(async () =>
            {
                await taskFunc();
                return true;
            }, cancellationToken);
        }

        public static Task<TResult> RunOnThreadPool<TResult>(
            this Func<Task<TResult>> taskFunc,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return !ThreadContext.IsThreadPool() ? ScheduleOnThreadPool(taskFunc, cancellationToken) : taskFunc();
        }

        public static Task<TResult> ScheduleOnThreadPool<TResult>(Func<Task<TResult>> func, CancellationToken cancellationToken = default(CancellationToken))
        {
            // PreferFairness is requested only when the caller is not a pool thread; pool callers
            // get no creation options.
            var task = Task.Factory.StartNew(func,
                cancellationToken,
                ThreadContext.IsThreadPool() ? TaskCreationOptions.None : TaskCreationOptions.PreferFairness,
                TaskScheduler.Default);
            // Unwrap makes the returned task follow the inner async work to completion, as in
            // ScheduleInMainContext.
            return RegisterRunningThreadPoolTask(task.Unwrap());
        }

        public static void DelayRunOnThreadPool(this Action action, TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The action is skipped if the delay was cancelled.
            Task.Delay(delay, cancellationToken).ContinueWithOnThreadPool(task =>
            {
                if (task.IsCanceled)
                {
                    return;
                }

                action();
            });
        }

        public static Task RunOnThreadPool(this Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Goes through RunOnThreadPool<bool>(Func<TResult>), so on a pool thread the action
            // runs inline and an exception from it reaches the caller directly.
            return RunOnThreadPool<bool>(() =>
            {
                action();
                return true;
            }, cancellationToken);
        }

        public static Task ScheduleOnThreadPool(Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ScheduleOnThreadPool<bool>(() =>
            {
                action();
                return true;
            }, cancellationToken);
        }

        /// <summary>
        /// Used when you need to preserve the Log4Net context on the ThreadPool thread
        /// e.g.RunAsynchronously() action is wrapped with LogContextExtensions.WrapWithCorrelationIdPropagation from code like:
        /// LM.Tasks.ScheduleOnThreadPoolWithCorrelationID(() => this.RunAsynchronously())
        /// </summary>
        public static Task ScheduleOnThreadPoolWithCorrelationID(Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The wrapper is built on the calling thread before scheduling, so whatever it
            // captures belongs to the caller, not to the pool thread that later runs it.
            var wrappedAction = action.WrapWithCorrelationIdPropagation();

            return ScheduleOnThreadPool<bool>(() =>
            {
                wrappedAction();

                return true;
            }, cancellationToken);
        }

        public static Task<TResult> RunOnThreadPool<TResult>(this Func<TResult> func,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Inline path: func runs on the current pool thread and its value is wrapped in a
            // completed task; an exception propagates synchronously rather than faulting a task.
            return !ThreadContext.IsThreadPool() ? ScheduleOnThreadPool(func, cancellationToken) : func().ToCompletedTask();
        }

        public static Task<TResult> ScheduleOnThreadPool<TResult>(Func<TResult> func, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same fairness choice as the async overload; the task already holds the result, so
            // there is no Unwrap.
            var task = Task.Factory.StartNew(func,
                cancellationToken,
                ThreadContext.IsThreadPool() ? TaskCreationOptions.None : TaskCreationOptions.PreferFairness,
                TaskScheduler.Default);
            return RegisterRunningThreadPoolTask(task);
        }

        public static Task RunInMainContext(this Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            // On the main thread the action runs immediately and the shared CompletedTask is
            // returned; an exception thrown by the action reaches the caller directly.
            if (ThreadContext.IsMain())
            {
                action();
                return CompletedTask;
            }
            else
            {
                return ScheduleInMainContext(action, cancellationToken);
            }
        }

        public static Task<T> RunInMainContext<T>(this Func<T> func, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same as the Action overload with the branches reversed: it schedules when off the
            // main thread and otherwise runs func inline, wrapping its value.
            if (!ThreadContext.IsMain())
            {
                return ScheduleInMainContext(func, cancellationToken);
            }
            else
            {
                var result = func();
                return result.ToCompletedTask();
            }
        }

        public static Task<T> RunInMainContext<T>(Func<Task<T>> taskFunc, CancellationToken cancellationToken = new CancellationToken())
        {
            // Inline path returns the delegate's own task, which is not registered with trackers.
            if (!ThreadContext.IsMain())
            {
                return ScheduleInMainContext(taskFunc, cancellationToken);
            }
            else
            {
                return taskFunc();
            }
        }

        public static Task RunInMainContext(Func<Task> taskFunc, CancellationToken cancellationToken = new CancellationToken())
        {
            // Non-generic counterpart; the inline result is the delegate's task as returned.
            if (!ThreadContext.IsMain())
            {
                return ScheduleInMainContext(taskFunc, cancellationToken);
            }
            else
            {
                return taskFunc();
            }
        }

        public static Task SuppressNonAwaitedExceptions(this Task task)
        {
            // The suppressing continuation is attached to the Task<int> bridge, not to the task
            // itself; the task's fault is read by the bridge's continuation and copied into the
            // bridge. The original task is returned so callers can chain.
            task.ToGenericTask<int>().SuppressNonAwaitedExceptions();
            return task;
        }

        public static Task<T> SuppressNonAwaitedExceptions<T>(this Task<T> task)
        {
            // The continuation runs on the pool and is registered with trackers; Handle with a
            // predicate that always returns true marks every inner exception handled, so nothing
            // is rethrown.
            task.ContinueWithOnThreadPool(t =>
            {
                if (t.Exception != null)
                {
                    // Just suppress the exceptions to minimize the risk of the process crashing due to BadException log audit failure exception 
                    t.Exception.Handle(e => true);
                }
            });

            return task;
        }

        public static Task IgnoreCancellation(this Task task)
        {
            //Yep, converting original non-generic into generic and then back to non-generic is a pretty ugly solution, but it does the job.. I'm pretty sure we just haven't found any appropriate way to deal with this shit.
            return task.ToGenericTask<int>().IgnoreCancellation();
        }

        public static Task<T> IgnoreCancellation<T>(this Task<T> task)
        {
            // There is no token and no NotOn option, so this continuation always runs. Canceled
            // turns into default(T). Faulted rethrows the AggregateException, so the
            // continuation's own AggregateException wraps it: awaiting the result of a task
            // faulted by an IOException throws an AggregateException whose inner exception is that
            // IOException.
            return task.ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    return default(T);
                }

                if (t.Exception != null)
                {
                    throw t.Exception;
                }

                return t.Result;
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static async Task LogAndIgnoreExceptions(this Task task, ILog log, string message, params object[] logArgs)
        {
            //Double mundane casting to wrap non-generic task into generic task and then back to genereric (ugly crap)
            await task.ToGenericTask<int>().LogAndIgnoreExceptions(log, message, logArgs); 
        }

        public static Task<T> LogAndIgnoreExceptions<T>(this Task<T> task, ILog log, string message, params object[] logArgs)
        {
            // Runs synchronously on the default scheduler whatever the outcome. Canceled and
            // faulted both yield default(T) after a warning, so the returned task completes
            // normally in those cases; otherwise it passes the result through.
            return task.ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    log.WarnFormat("Task was canceled. " + message, logArgs);
                    return default(T);
                }

                if (t.Exception != null)
                {
                    // Each inner exception of the AggregateException is logged separately and
                    // marked handled; nested aggregates are not flattened.
                    t.Exception.Handle(e =>
                    {
                        log.WarnFormat("Ignoring exception in task. " + message, e, logArgs);
                        return true;
                    });

                    return default(T);
                }

                return t.Result;
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static IAsyncResult ToApm<TResult>(this Task<TResult> task, AsyncCallback callback, object state)
        {
            // AsyncState is compared by reference. When it already matches, the task itself serves
            // as the IAsyncResult, for example when state is null and the task was created without
            // state; otherwise a wrapper carrying state is returned.
            if (task.AsyncState == state)
            {
                if (callback != null)
                {
                    task.ContinueWith(a => callback(task), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                }

                return task;
            }
            else
            {
                var tcs = new TaskCompletionSource<TResult>(state);
                // The wrapper is completed before the callback is invoked, so an End method called
                // from the callback sees a finished IAsyncResult.
                task.ContinueWith(a =>
                {
                    if (task.IsFaulted)
                    {
                        tcs.TrySetException(task.Exception.InnerExceptions);
                    }
                    else if (task.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetResult(task.Result);
                    }

                    if (callback != null)
                    {
                        callback(tcs.Task);
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);

                return tcs.Task;
            }

        }

        /// <summary>
        /// Non-generic APM adapter with the same state check; the wrapper's object result is always
        /// null.
        /// </summary>
        public static IAsyncResult ToApm(this Task task, AsyncCallback callback, object state)
        {
            if (task.AsyncState == state)
            {
                if (callback != null)
                {
                    task.ContinueWith(a => callback(task), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                }

                return task;
            }
            else
            {
                var tcs = new TaskCompletionSource<object>(state);
                task.ContinueWith(a =>
                {
                    if (task.IsFaulted)
                    {
                        tcs.TrySetException(task.Exception.InnerExceptions);
                    }
                    else if (task.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetResult(null);
                    }

                    if (callback != null)
                    {
                        callback(tcs.Task);
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);

                return tcs.Task;
            }
        }

        public static async Task<T> WithWaitCancellation<T>(this Task<T> task,
            CancellationToken cancellationToken,
            Action cancellationAction = null)
        {
            // Completed only by the token callback, so it finishing first means cancellation was
            // requested. Disposing the registration at the end of the using block stops the
            // callback from firing after this method leaves.
            var cancellationCompletionSource = new TaskCompletionSource();
            // If the token is already canceled, Register runs the callback synchronously here, so
            // cancellationAction may run before the wait starts. An exception from
            // cancellationAction is logged and does not stop the signal.
            using (cancellationToken.Register(() =>
            {
                if (cancellationAction != null)
                {
                    try
                    {
                        cancellationAction();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Cancellation action failed", ex);
                    }
                }
            
                cancellationCompletionSource.TryComplete();
            }))
            {
                // This class's WhenAny returns the first task to complete, compared here by
                // reference. The wrapped task is never canceled; it is abandoned and keeps
                // running.
                if (task != await WhenAny(task, cancellationCompletionSource.Task))
                {
                    //Swallow any further exceptions
                    task.ContinueWith(t =>
                    {
                        if (t.IsCanceled)
                        {
                            Log.InfoFormat("Task was canceled when not awaited anymore");
                            return default(T);
                        }

                        if (t.Exception != null)
                        {
                            t.Exception.Handle(e =>
                            {
                                Log.WarnFormat("Swallow exceptions of a task since it isn't awaited anymore", e);
                                return true;
                            });

                            return default(T);
                        }

                        return t.Result;
                    }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).IgnoreAwait();

                    //It's very important to throw right after we realized that we don't actually need to wait a task completion anymore
                    //Otherwise we need to wait until this task completes its execution resulting in waiting longer the actual awaitable task takes.
                    throw new OperationCanceledException(cancellationToken);
                }
            }

            // The task has already finished, so this returns its result or rethrows its first
            // exception at once.
            return await task;
        }

        public static async Task WithWaitCancellation(this Task task,
            CancellationToken cancellationToken,
            Action cancellationAction = null)
        {
            // Bridged through Task<int>, so the task's fault or cancellation is carried over
            // unchanged.
            await task.ToGenericTask<int>().WithWaitCancellation(cancellationToken, cancellationAction);
        }

        public static async Task<T[]> WhenAll<T>(params Task<T>[] tasks)
        {
            // No cancellation: the continuation always runs once every task has finished.
            return await WhenAll(tasks, CancellationToken.None);
        }

        /// <summary>
        /// Faults take precedence over cancellation, and a single fault is unwrapped. Example: A
        /// faults with an IOException, B is canceled, C succeeds; the list holds the IOException,
        /// the one-element aggregate is unwrapped, and the IOException is thrown, so B's
        /// cancellation is not reported. With two faults an AggregateException of both is thrown.
        /// </summary>
        private static async Task<T[]> WhenAll<T>(Task<T>[] tasks, CancellationToken cancellationToken)
        {
            Argument.RequireNotNull(tasks, nameof(tasks));

            // An empty array completes at once with an empty result instead of waiting.
            if (tasks.Length == 0)
            {
                return new T[0];
            }

            // The token only cancels the continuation itself; if it is canceled first, the await
            // throws a cancellation even though the tasks keep running.
            return await Task.Factory.ContinueWhenAll(tasks, completedTasks =>
            {
                List<Exception> exceptions = null;
                var canceled = false;
                foreach (var task in completedTasks)
                {
                    if (task.IsFaulted)
                    {
                        exceptions = exceptions ?? new List<Exception>();
                        exceptions.Add(ExtractException(task.Exception));
                        continue;
                    }

                    if (task.IsCanceled)
                    {
                        canceled = true;
                    }
                }

                if (exceptions != null)
                {
                    throw ExtractException(new AggregateException(exceptions));
                }

                if (canceled)
                {
                    throw new TaskCanceledException();
                }

                return completedTasks.Select(x => x.Result).ToArray();
            }, cancellationToken, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);
        }

        public static Task WhenAll(IEnumerable<Task> tasks, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The sequence is enumerated once by ToArray; each task is bridged to Task<bool>, and
            // the typed result array is hidden behind Task.
            return WhenAll(tasks.Select(ToGenericTask<bool>).ToArray(), cancellationToken);
        }

        public static Task WhenAll(params Task[] tasks)
        {
            // Uses the params overload, so no token is involved.
            return WhenAll(tasks.Select(ToGenericTask<bool>).ToArray());
        }

        /// <summary>
        /// Resolves with the first finished task itself, not its outcome, so the returned task does
        /// not fault when that task faults; the caller must await the winner to see its exception.
        /// ContinueWhenAny rejects an empty array.
        /// </summary>
        public static Task<Task> WhenAny(params Task[] tasks)
        {
            Argument.RequireNotNull(tasks, nameof(tasks));

            var tcs = new TaskCompletionSource<Task>();
            Task.Factory.ContinueWhenAny(tasks, completed => tcs.TrySetResult(completed), CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);
            return tcs.Task;
        }

        /// <summary>
        /// Typed variant; the winner keeps its Task&lt;T&gt; type so its result can be read without
        /// casting.
        /// </summary>
        public static Task<Task<T>> WhenAny<T>(params Task<T>[] tasks)
        {
            Argument.RequireNotNull(tasks, nameof(tasks));

            var tcs = new TaskCompletionSource<Task<T>>();
            Task.Factory.ContinueWhenAny(tasks, completed => tcs.TrySetResult(completed), CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);
            return tcs.Task;
        }

        /// <summary>
        /// Only a one-element AggregateException is unwrapped, one level deep; an aggregate with
        /// two inners is returned unchanged.
        /// </summary>
        private static Exception ExtractException(Exception exception)
        {
            var aggregateException = exception as AggregateException;
            if (aggregateException != null && aggregateException.InnerExceptions.Count == 1)
            {
                return exception.InnerException;
            }

            return exception;
        }

        /// <summary>
        /// Mirrors the task's outcome into a TaskCompletionSource: success becomes default(T), for
        /// example 0 for int. Passing InnerExceptions reproduces the original exceptions rather
        /// than nesting the aggregate. No scheduler is given, so TaskScheduler.Current applies.
        /// </summary>
        private static Task<T> ToGenericTask<T>(this Task task)
        {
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
            }, TaskContinuationOptions.ExecuteSynchronously);


            return tcs.Task;
        }

        /// <summary>
        /// The task must already be completed, or ArgumentException is thrown. Returns false if the
        /// source was already completed. The constraint lets a Task&lt;Derived&gt; complete a
        /// source of the base type.
        /// </summary>
        public static bool TryCompleteFromCompletedTask<TResult, TSourceResult>(this TaskCompletionSource<TResult> @this, Task<TSourceResult> task)
            where TSourceResult : TResult
        {
            if (!task.IsCompleted)
            {
                throw new ArgumentException("Task is not completed", "task");
            }

            if (task.IsFaulted)
            {
                return @this.TrySetException(task.Exception.InnerExceptions);
            }
            else if (task.IsCanceled)
            {
                return @this.TrySetCanceled();
            }
            else
            {
                return @this.TrySetResult(task.Result);
            }
        }

        /// <summary>
        /// Non-generic mirror with the same precondition; success calls TryComplete.
        /// </summary>
        public static bool TryCompleteFromCompletedTask(this TaskCompletionSource @this, Task task)
        {
            if (!task.IsCompleted)
            {
                throw new ArgumentException("Task is not completed", "task");
            }

            if (task.IsFaulted)
            {
                return @this.TrySetException(task.Exception.InnerExceptions);
            }
            else if (task.IsCanceled)
            {
                return @this.TrySetCanceled();
            }
            else
            {
                return @this.TryComplete();
            }
        }

        /// <summary>
        /// Runs the action on the default scheduler, inline on the completing thread where
        /// possible, whatever the outcome; the continuation is registered with trackers, and an
        /// exception from the action is logged.
        /// </summary>
        public static void ContinueWithSynchronously(this Task t, Action<Task> action)
        {
            RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default)).IgnoreAwait();
        }

        public static void ContinueWithSynchronously<T>(this Task<T> t, Action<Task<T>> action)
        {
            RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default)).IgnoreAwait();
        }

        /// <summary>
        /// Returns the continuation task instead of discarding it, so its fault is left for the
        /// caller to observe.
        /// </summary>
        public static Task<T> ContinueWithSynchronously<T>(this Task t, Func<Task, T> action)
        {
            return RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));
        }

        public static Task<T2> ContinueWithSynchronously<T1, T2>(this Task<T1> t, Func<Task<T1>, T2> action)
        {
            return RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));
        }

        /// <summary>
        /// Uses PreferFairness instead of ExecuteSynchronously, so the action is queued as its own
        /// pool work item rather than run inline on the completing thread.
        /// </summary>
        public static void ContinueWithOnThreadPool(this Task t, Action<Task> action)
        {
            RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default)).IgnoreAwait();
        }

        public static void ContinueWithOnThreadPool<T>(this Task<T> t, Action<Task<T>> action)
        {
            RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default)).IgnoreAwait();
        }

        public static Task<T2> ContinueWithOnThreadPool<T1, T2>(this Task<T1> t, Func<Task<T1>, T2> action)
        {
            return RegisterRunningThreadPoolTask(t.ContinueWith(action,
                CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default));
        }

        /// <summary>
        /// Returns before the source is completed. Completion happens inside a pool work item, so
        /// any continuations that the completion runs synchronously run there and not on the
        /// caller's thread.
        /// </summary>
        public static void TrySetResultOnThreadPool<T>(this TaskCompletionSource<T> tcs, T result)
        {
            ScheduleOnThreadPool(() => tcs.TrySetResult(result)).IgnoreAwait();
        }

        /// <summary>
        /// Same pattern for faulting the source.
        /// </summary>
        public static void TrySetExceptionOnThreadPool<T>(this TaskCompletionSource<T> tcs, Exception ex)
        {
            ScheduleOnThreadPool(() => tcs.TrySetException(ex)).IgnoreAwait();
        }

        public static void TrySetCanceledOnThreadPool<T>(this TaskCompletionSource<T> tcs)
        {
            ScheduleOnThreadPool(() => tcs.TrySetCanceled()).IgnoreAwait();
        }

        public static void TryCompleteOnThreadPool(this TaskCompletionSource tcs)
        {
            ScheduleOnThreadPool(() => tcs.TryComplete()).IgnoreAwait();
        }

        public static void TrySetExceptionOnThreadPool(this TaskCompletionSource tcs, Exception ex)
        {
            ScheduleOnThreadPool(() => { tcs.TrySetException(ex); }).IgnoreAwait();
        }

        public static void TrySetCanceledOnThreadPool(this TaskCompletionSource tcs)
        {
            ScheduleOnThreadPool(() => tcs.TrySetCanceled()).IgnoreAwait();
        }

        /// <summary>
        /// Create a task delegate which will be cancelled after a specified duration
        /// </summary>
        public static Task TimeoutAfter(this Task task, TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Bridged through Task<int>; the timeout and token act as in the generic overload.
            return task.ToGenericTask<int>().TimeoutAfter(timeout, cancellationToken);
        }

        /// <summary>
        /// Create a task delegate which will be cancelled after a specified duration
        /// </summary>
        public static async Task<TResult> TimeoutAfter<TResult>(
            this Task<TResult> task,
            TimeSpan timeout,
            CancellationToken cancellationToken = new CancellationToken())
        {
            // TimeSpan.MaxValue means wait without limit; Task.Delay rejects that value, and the
            // token is not used on this path.
            if (timeout == TimeSpan.MaxValue)
            {
                return await task.ConfigureAwait(false);
            }

            // The token cancels the delay, not the task. Example with a 5 s timeout: a token
            // canceled at 1 s makes the delay win and the await of the delay throws a cancellation
            // exception; a task still running at 5 s produces a TimeoutException. In both cases
            // the task keeps running.
            var delayTask = Task.Delay(timeout, cancellationToken);
            var result = await Task.WhenAny(delayTask, task).ConfigureAwait(false);
            if (result == delayTask)
            {
                // The abandoned task may fault later; this makes sure that fault is logged and
                // observed.
                task.LogAndIgnoreExceptions(Log, "Timed out task completed with fault, observing error").IgnoreAwait();

                // Rethrows the delay's cancellation when the token caused the wakeup; after a
                // plain timeout it returns and the TimeoutException follows.
                await delayTask.ConfigureAwait(false);
                throw new TimeoutException($"Timeout {timeout} exceeded");
            }

            // The task won, so the still-pending delay is abandoned with an observer attached.
            delayTask.SuppressNonAwaitedExceptions().IgnoreAwait();

            return await task.ConfigureAwait(false);
        }

        public static Task<bool> ToTask(this WaitHandle handle, TimeSpan timeout)
        {
            // A zero-millisecond wait only polls; an already signaled handle resolves true without
            // registering anything.
            if (handle.WaitOne(0))
            {
                return Task.FromResult(true);
            }

            // Zero timeout means poll only: unsignaled yields false at once.
            if (timeout == TimeSpan.Zero)
            {
                return Task.FromResult(false);
            }

            var tcs = new TaskCompletionSource<bool>();

            // One-shot registration (executeOnlyOnce true): the callback receives the source
            // through the state argument and sets true when signaled and false when timedOut.
            var threadPoolRegistration = ThreadPool.RegisterWaitForSingleObject(handle,
                (state, timedOut) => ((TaskCompletionSource<bool>) state).TrySetResult(!timedOut),
                tcs,
                timeout,
                true);

            // Once the task completes, the wait registration is released.
            tcs.Task.ContinueWith(_ => threadPoolRegistration.Unregister(null), TaskScheduler.Default);

            return tcs.Task;
        }

        /// <summary>
        /// Expects a Task&lt;T&gt; behind the IAsyncResult, such as one from ToApm; Result blocks
        /// until completion. A fault (raised as AggregateException) or a failed cast is logged with
        /// the onError format and then rethrown.
        /// </summary>
        public static T EndAsyncResultTask<T>(this IAsyncResult completedTask, string onError)
        {
            try
            {
                return ((Task<T>)completedTask).Result;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(onError, ex);
                throw;
            }
        }

        /// <summary>
        /// Non-generic End counterpart: Wait blocks and throws AggregateException on fault or
        /// cancellation, which is logged and rethrown.
        /// </summary>
        public static void EndAsyncResultTask(this IAsyncResult completedTask, string onError)
        {
            try
            {
                ((Task)completedTask).Wait();
                return;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(onError, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the result of the task if it is completed, otherwise null
        /// </summary>
        /// <typeparam name="T">The task result type</typeparam>
        public static T? GetResultIfCompleted<T>(this Task<T> task)
            where T : struct
        {
            // IsCompleted is also true for faulted and canceled tasks, and then Result throws an
            // AggregateException instead of returning null.
            if (task.IsCompleted)
            {
                return task.Result;
            }

            return null;
        }

        /// <summary>
        /// The returned task is already faulted with exactly this exception.
        /// </summary>
        public static Task FromException(Exception exception)
        {
            var completionSource = new TaskCompletionSource();
            completionSource.SetException(exception);
            return completionSource.Task;
        }

        /// <summary>
        /// Each call creates a task that never completes; awaiting it alone waits forever, so it
        /// only fits inside WhenAny or a timeout.
        /// </summary>
        public static Task<T> GetNeverTask<T>() => new TaskCompletionSource<T>().Task;

        /// <summary>
        /// Shared already-completed task; its object result is never read.
        /// </summary>
        public static readonly Task CompletedTask = ToCompletedTask<object>(new object());

        /// <summary>
        /// Shared task that never completes.
        /// </summary>
        public static readonly Task NeverTask = new TaskCompletionSource().Task; 


        /// <summary>
        /// Track threadpool task. The task needs to be awaited somewhere to be registered. May also be used to await all tracked in parallel.
        /// </summary>
        private sealed class TaskTracker : ITaskTracker
        {
            /// <summary>
            /// Every task registered since creation; completed ones are never removed, only
            /// filtered out when read. Guarded by locking the list itself.
            /// </summary>
            private readonly List<Task> _runningTasks = new List<Task>();

            /// <summary>
            /// Registers in the shared set at once, so tasks scheduled right after construction are
            /// recorded.
            /// </summary>
            public TaskTracker()
            {
                lock (TrackingRequests)
                {
                    TrackingRequests.Add(this);
                }
            }

            #region Implementation of IDisposable

            /// <summary>
            /// Stops further recording; tasks already recorded stay and can still be awaited.
            /// </summary>
            public void Dispose()
            {
                lock (TrackingRequests)
                {
                    TrackingRequests.Remove(this);
                }
            }

            #endregion

            /// <summary>
            /// Without a timeSpan the limit is 15 s. If the delay wins, the waiting loop keeps
            /// running in the background and the timeout surfaces as InvalidOperationException.
            /// </summary>
            public async Task WhenAllThreadPoolTasks(TimeSpan? timeSpan = null)
            {
                var dueTime = timeSpan ?? TimeSpan.FromSeconds(15);

                var delay = Task.Delay(dueTime);
                var result = await WhenAny(WhenAllThreadPoolTasksCore(), delay);

                // Awaiting the winner propagates anything the waiting loop threw; the delay itself
                // completes normally.
                await result;

                if (result == delay)
                {
                    throw new InvalidOperationException($"Background operations were not completed in {dueTime}");
                }
            }

            /// <summary>
            /// Loops because tracked tasks may register more tasks while they run. Example: three
            /// tasks are awaited, one schedules a fourth, so the next pass awaits one task and the
            /// third pass finds none and returns.
            /// </summary>
            private async Task WhenAllThreadPoolTasksCore()
            {
                var tasks = GetRunningTasks();
                while (tasks.Length > 0)
                {
                    Log.TraceFormat(@"Awaiting {0} tasks to complete their execution", tasks.Length);

                    // Faults and cancellations are logged and ignored, so one failing task does
                    // not end the loop early.
                    await WhenAll(tasks).LogAndIgnoreExceptions(Log, "Exception during awaiting thread pool task");

                    tasks = GetRunningTasks();
                }
            }

            /// <summary>
            /// Snapshot of unfinished tasks taken under the lock so Add can run concurrently.
            /// </summary>
            private Task[] GetRunningTasks()
            {
                lock (_runningTasks)
                {
                    return _runningTasks.Where(t => !t.IsCompleted).ToArray();
                }
            }

            /// <summary>
            /// Called by RegisterRunningThreadPoolTask from any thread, hence the lock.
            /// </summary>
            public void Add(Task task)
            {
                lock (_runningTasks)
                {
                    _runningTasks.Add(task);
                }
            }
        }
    }
