/*
 * Helpers for the Task Parallel Library: shared completed tasks, continuation shortcuts, copying a
 * finished task's outcome into a TaskCompletionSource, unwrapping nested tasks, a timer-based
 * delay, gathering exceptions, and adapting tasks to the Begin/End pattern. The copy methods are
 * the shared core. Unwrap calls them from its continuations to pass on cancellation, faults or
 * results. Every copy method requires an already completed task, so callers reach them from a
 * continuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Common.Extensions
{
    public static class ThreadingExtensions
    {
        /// <summary>
        /// Completed with true and built once by the static constructor. Delay returns this same
        /// instance for a zero wait.
        /// </summary>
        public static readonly Task<bool> TrueTask;

        /// <summary>
        /// Already completed with false.
        /// </summary>
        public static readonly Task<bool> FalseTask;

        /// <summary>
        /// Both shared tasks are built here before any member of the class is first used, so every
        /// read returns the same completed task.
        /// </summary>
        static ThreadingExtensions()
        {
            var true_source = new TaskCompletionSource<bool>();
            true_source.SetResult(true);
            TrueTask = true_source.Task;

            var false_source = new TaskCompletionSource<bool>();
            false_source.SetResult(false);
            FalseTask = false_source.Task;
        }

        /// <summary>
        /// Wraps any value, including null for a reference type, in a task that has already
        /// completed. For example, 5.FromValue() gives a Task&lt;int&gt; whose Result is 5 with no
        /// waiting.
        /// </summary>
        public static Task<T> FromValue<T>(this T value)
        {
            var source = new TaskCompletionSource<T>();
            source.SetResult(value);
            return source.Task;
        }

        /// <summary>
        /// Builds a task that is already faulted, so awaiting it rethrows the given exception. The
        /// Guard check rejects a null exception up front.
        /// </summary>
        public static Task<T> FromException<T>(this Exception exception)
        {
            Guard.ArgumentIsNotNull(exception, "exception");

            var source = new TaskCompletionSource<T>();
            source.SetException(exception);
            return source.Task;
        }

        /// <summary>
        /// Uses the factory's token, continuation options and scheduler, so they can be configured
        /// once in a TaskFactory and reused. The action runs whatever the parent's outcome, unless
        /// the factory's options say otherwise.
        /// </summary>
        public static Task ContinueWith(this Task parentTask, Action<Task> action, TaskFactory factory)
        {
            Guard.ArgumentIsNotNull(parentTask, "parentTask");
            Guard.ArgumentIsNotNull(action, "action");
            Guard.ArgumentIsNotNull(factory, "factory");

            return parentTask.ContinueWith(action, factory.CancellationToken, factory.ContinuationOptions, factory.Scheduler);
        }

        public static Task ContinueWith<T>(this Task<T> parentTask, Action<Task<T>> action, TaskFactory factory)
        {
            Guard.ArgumentIsNotNull(parentTask, "parentTask");
            Guard.ArgumentIsNotNull(action, "action");
            Guard.ArgumentIsNotNull(factory, "factory");

            return parentTask.ContinueWith(action, factory.CancellationToken, factory.ContinuationOptions, factory.Scheduler);
        }

        public static Task<T2> ContinueWith<T1, T2>(this Task<T1> parentTask, Func<Task<T1>, T2> func, TaskFactory factory)
        {
            Guard.ArgumentIsNotNull(parentTask, "parentTask");
            Guard.ArgumentIsNotNull(func, "func");
            Guard.ArgumentIsNotNull(factory, "factory");

            return parentTask.ContinueWith(func, factory.CancellationToken, factory.ContinuationOptions, factory.Scheduler);
        }

        /// <summary>
        /// OnlyOnRanToCompletion is combined with the factory's options, so the action runs only
        /// after success. If the parent faults or is cancelled, the returned task ends cancelled
        /// and the action never runs.
        /// </summary>
        public static Task ContinueWhenCompleted<T>(this Task<T> parentTask, Action<Task<T>> action, TaskFactory factory)
        {
            Guard.ArgumentIsNotNull(parentTask, "parentTask");
            Guard.ArgumentIsNotNull(action, "action");
            Guard.ArgumentIsNotNull(factory, "factory");

            return parentTask.ContinueWith(action, factory.CancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion | factory.ContinuationOptions, factory.Scheduler);
        }

        /// <summary>
        /// Mirrors ContinueWhenCompleted, but OnlyOnFaulted lets the action run only for a faulted
        /// parent.
        /// </summary>
        public static Task ContinueWhenFaulted(this Task parentTask, Action<Task> action, TaskFactory factory)
        {
            Guard.ArgumentIsNotNull(parentTask, "parentTask");
            Guard.ArgumentIsNotNull(action, "action");
            Guard.ArgumentIsNotNull(factory, "factory");

            return parentTask.ContinueWith(action, factory.CancellationToken, TaskContinuationOptions.OnlyOnFaulted | factory.ContinuationOptions, factory.Scheduler);
        }

        /// <summary>
        /// A plain Task has no result, so success is copied as default(TResult), for example null
        /// or 0.
        /// </summary>
        public static void CopyToTaskCompletionSource<TResult>(this Task task, TaskCompletionSource<TResult> taskCompletionSource)
        {
            CopyToTaskCompletionSource(task, taskCompletionSource, default(TResult));
        }

        public static bool TryCopyToTaskCompletionSource<TResult>(this Task task, TaskCompletionSource<TResult> taskCompletionSource)
        {
            return TryCopyToTaskCompletionSource(task, taskCompletionSource, default(TResult));
        }

        /// <summary>
        /// Checks cancellation first, then faults, and otherwise treats the task as successful. The
        /// Set methods throw if the source is already completed.
        /// </summary>
        public static void CopyToTaskCompletionSource<TResult>(this Task task, TaskCompletionSource<TResult> taskCompletionSource, TResult defaultResult)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotNull(taskCompletionSource, "taskCompletionSource");
            Guard.IsTrue(task.IsCompleted);

            // InnerExceptions is passed rather than task.Exception, so the faults are not wrapped
            // in a second AggregateException.
            if (task.IsCanceled)
                taskCompletionSource.SetCanceled();
            else if (task.IsFaulted)
                taskCompletionSource.SetException(task.Exception.InnerExceptions);
            else
                taskCompletionSource.SetResult(defaultResult);
        }

        /// <summary>
        /// Uses the same order of checks, but each TrySet returns false when the source has already
        /// finished, and that value is returned.
        /// </summary>
        public static bool TryCopyToTaskCompletionSource<TResult>(this Task task, TaskCompletionSource<TResult> taskCompletionSource, TResult defaultResult)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotNull(taskCompletionSource, "taskCompletionSource");
            Guard.IsTrue(task.IsCompleted);

            if (task.IsCanceled)
                return taskCompletionSource.TrySetCanceled();
            else if (task.IsFaulted)
                return taskCompletionSource.TrySetException(task.Exception.InnerExceptions);
            else
                return taskCompletionSource.TrySetResult(defaultResult);
        }

        /// <summary>
        /// On success the task's own Result is copied, so a Task&lt;int&gt; that ended with 42
        /// completes the source with 42.
        /// </summary>
        public static void CopyToTaskCompletionSource<TResult>(this Task<TResult> task, TaskCompletionSource<TResult> taskCompletionSource)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotNull(taskCompletionSource, "taskCompletionSource");
            Guard.IsTrue(task.IsCompleted);

            if (task.IsCanceled)
                taskCompletionSource.SetCanceled();
            else if (task.IsFaulted)
                taskCompletionSource.SetException(task.Exception.InnerExceptions);
            else
                taskCompletionSource.SetResult(task.Result);
        }

        public static bool TryCopyToTaskCompletionSource<TResult>(this Task<TResult> task, TaskCompletionSource<TResult> taskCompletionSource)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotNull(taskCompletionSource, "taskCompletionSource");
            Guard.IsTrue(task.IsCompleted);

            if (task.IsCanceled)
                return taskCompletionSource.TrySetCanceled();
            else if (task.IsFaulted)
                return taskCompletionSource.TrySetException(task.Exception.InnerExceptions);
            else
                return taskCompletionSource.TrySetResult(task.Result);
        }

        /// <summary>
        /// The first continuation waits for the outer task. A cancelled or faulted outer task is
        /// copied straight to the source, and a null inner task becomes an
        /// InvalidOperationException. Otherwise a second continuation copies the inner task's
        /// outcome. CancellationToken.None keeps either continuation from being skipped. Success
        /// completes the source with null.
        /// </summary>
        public static Task Unwrap(this Task<Task> task, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            var source = new TaskCompletionSource<object>();

            task.ContinueWith(outerTask =>
            {
                //Попробываем интегрировать вкладывающиеся задачи
                if (outerTask.IsCanceled || outerTask.IsFaulted)
                    outerTask.CopyToTaskCompletionSource(source);
                else if (outerTask.Result == null)
                    source.SetException(new InvalidOperationException("Can not unwrap. Inner task is null"));
                else
                    outerTask.Result.ContinueWith(innerTask => innerTask.CopyToTaskCompletionSource(source), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);

            return source.Task;
        }

        /// <summary>
        /// Follows the same two stages, but the inner task's Result reaches the source. For
        /// example, an inner Task&lt;int&gt; that ends with 7 makes the returned task end with 7.
        /// </summary>
        public static Task<TResult> Unwrap<TResult>(this Task<Task<TResult>> task, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            var source = new TaskCompletionSource<TResult>();

            task.ContinueWith(outerTask =>
            {
                //Попробываем интегрировать вкладывающиеся задачи
                if (outerTask.IsCanceled || outerTask.IsFaulted)
                    outerTask.CopyToTaskCompletionSource(source);
                else if (outerTask.Result == null)
                    source.SetException(new InvalidOperationException("Can not unwrap. Inner task is null"));
                else
                    outerTask.Result.ContinueWith(innerTask => innerTask.CopyToTaskCompletionSource(source), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);

            return source.Task;
        }

        /// <summary>
        /// Truncates to whole milliseconds, so 1.9 ms becomes 1. A negative span, or one above
        /// int.MaxValue milliseconds (about 24.8 days), throws.
        /// </summary>
        public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            var time = (long)delay.TotalMilliseconds;
            if (time < 0L || time > int.MaxValue)
                throw new ArgumentOutOfRangeException("dueTime", "The timeout must be non-negative or -1, and it must be less than or equal to Int32.MaxValue.");

            return Delay((int)time, cancellationToken);
        }

        public static Task Delay(TimeSpan delay)
        {
            return Delay(delay, CancellationToken.None);
        }

        public static Task Delay(int delay)
        {
            return Delay(delay, CancellationToken.None);
        }

        /// <summary>
        /// Completes with true after a one-shot timer fires, or ends cancelled if the token fires
        /// first. Both paths use TrySet, so only the first one takes effect.
        /// </summary>
        public static Task Delay(int milliseconds, CancellationToken cancellationToken)
        {
            if (milliseconds < 0 || milliseconds > int.MaxValue)
                throw new ArgumentOutOfRangeException("dueTime", "The timeout must be non-negative or -1, and it must be less than or equal to Int32.MaxValue.");

            // An already cancelled token yields a cancelled task, as cancellation that arrives
            // later does.
            if (cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<bool>(cancellationToken);

            // A zero wait needs no timer, so the shared TrueTask is returned without any
            // allocation.
            if (milliseconds == 0)
                return TrueTask;

            var source = new TaskCompletionSource<bool>();
            // Starts empty so the timer callback can dispose it even without a registration. The
            // lambda captures the variable, so it sees the registration assigned below.
            var token = new CancellationTokenRegistration();
            // This constructor passes the timer itself as the state and leaves it unstarted. That
            // is why the callback casts self and why Change is needed.
            var timer = new Timer(
                self =>
                {
                    // Releases the registration so the token stops referencing this delay, then
                    // disposes the timer before completing the task.
                    token.Dispose();
                    ((Timer)self).Dispose();
                    source.TrySetResult(true);
                });

            if (cancellationToken.CanBeCanceled)
            {
                token = cancellationToken.Register(
                    () =>
                    {
                        // Drops the pending tick. If a tick races in anyway, its TrySetResult
                        // returns false.
                        timer.Dispose();
                        // Cancellation after the start ends the task cancelled.
                        source.TrySetCanceled();
                    });
            }

            // Arms the timer only after the registration exists, so the callback disposes the real
            // registration. A period of -1 makes the timer fire once.
            timer.Change(milliseconds, -1);
            return source.Task;
        }

        /// <summary>
        /// Runs converter on the scheduler whatever the outcome, and no token can skip it.
        /// Converter must check IsFaulted or IsCanceled before reading Result, which would rethrow.
        /// </summary>
        public static Task<TConverted> ContinueSynchronouslyWith<T, TConverted>(this Task<T> targetTask, Func<Task<T>, TConverted> converter, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(targetTask, "targetTask");
            Guard.ArgumentIsNotNull(converter, "converter");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            return targetTask.ContinueWith(converter, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
        }

        public static Task ContinueSynchronouslyWith<T>(this Task<T> targetTask, Action<Task<T>> converter, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(targetTask, "targetTask");
            Guard.ArgumentIsNotNull(converter, "converter");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            return targetTask.ContinueWith(converter, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
        }

        public static Task<TConverted> ContinueSynchronouslyWith<TConverted>(this Task targetTask, Func<Task, TConverted> converter, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(targetTask, "targetTask");
            Guard.ArgumentIsNotNull(converter, "converter");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            return targetTask.ContinueWith(converter, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
        }

        public static Task ContinueSynchronouslyWith(this Task targetTask, Action<Task> converter, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(targetTask, "targetTask");
            Guard.ArgumentIsNotNull(converter, "converter");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            return targetTask.ContinueWith(converter, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
        }

        /// <summary>
        /// Tasks whose Exception is null (unfinished, successful or cancelled ones) are skipped,
        /// and null is returned if none faulted. Flatten removes nesting: a task with A and B plus
        /// one holding an aggregate of C gives A, B and C.
        /// </summary>
        public static AggregateException AggregateExceptions<T>(this IEnumerable<Task<T>> tasks)
        {
            Guard.ArgumentIsNotNull(tasks, "tasks");
            var exceptions = tasks.Where(t => t.Exception != null).SelectMany(t => t.Exception.Flatten().InnerExceptions).ToList();
            if (exceptions.Count == 0)
                return null;

            return new AggregateException(exceptions);
        }

        public static AggregateException AggregateExceptions(this IEnumerable<Task> tasks)
        {
            Guard.ArgumentIsNotNull(tasks, "tasks");

            var exceptions = tasks.Where(t => t.Exception != null).SelectMany(t => t.Exception.Flatten().InnerExceptions).ToList();
            if (exceptions.Count == 0)
                return null;

            return new AggregateException(exceptions);
        }

        /// <summary>
        /// An IAsyncResult must carry the caller's state, and == on object compares references, so
        /// a distinct but equal state still takes the wrapping path.
        /// </summary>
        public static IAsyncResult ToApm<TResult>(this Task<TResult> task, AsyncCallback callback, object state, TaskScheduler taskScheduler)
        {
            if (task.AsyncState == state)
            {
                // The task already carries the caller's state, so it can be returned as it is.
                // We still need to support the case if a continuation is passed so we will start that up correctly.
                if (callback != null)
                    task.ContinueWith(e => callback(task), taskScheduler);

                return task;
            }

            // The caller wanted a different state so lets create a task completion source with that state.
            // We create the task completion source with the user's state and then copy across the task status
            // to signal that it is completed as expected.
            var tcs = new TaskCompletionSource<TResult>(state);
            // The callback runs only after the source is completed, so it receives a finished
            // IAsyncResult whose AsyncState is the caller's state.
            task.ContinueWith(e =>
            {
                if (task.IsFaulted)
                    tcs.TrySetException(task.Exception.InnerExceptions);
                else if (task.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(task.Result);

                if (callback != null)
                    callback(tcs.Task);
            }, taskScheduler);

            return tcs.Task;
        }

        /// <summary>
        /// A plain Task has no result to carry, so on success the wrapper completes with null.
        /// </summary>
        public static IAsyncResult ToApm(this Task task, AsyncCallback callback, object state, TaskScheduler taskScheduler)
        {
            if (task.AsyncState == state)
            {
                // The task already carries the caller's state, so it can be returned as it is.
                // We still need to support the case if a continuation is passed so we will start that up correctly.
                if (callback != null)
                    task.ContinueWith(e => callback(task), taskScheduler);

                return task;
            }

            // The caller wanted a different state so lets create a task completion source with that state.
            // We create the task completion source with the user's state and then copy across the task status
            // to signal that it is completed as expected.
            var tcs = new TaskCompletionSource<object>(state);
            task.ContinueWith(e =>
            {
                if (task.IsFaulted)
                    tcs.TrySetException(task.Exception.InnerExceptions);
                else if (task.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(null);

                if (callback != null)
                    callback(tcs.Task);
            }, taskScheduler);

            return tcs.Task;
        }
    }
}
