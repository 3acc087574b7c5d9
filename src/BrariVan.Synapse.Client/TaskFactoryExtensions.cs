/*
 * Helpers for starting work on the thread pool and for building already completed tasks.
 * ScheduleOnThreadPool always queues the delegate to TaskScheduler.Default. RunOnThreadPool runs
 * it inline on the calling thread when no SynchronizationContext is present and queues it
 * otherwise. Overloads whose delegate returns a task flatten the nested task with
 * ThreadingExtensions.Unwrap. Action overloads adapt the action to a Func returning null, and the
 * shorter overloads pass CancellationToken.None.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
    public static class TaskFactoryExtensions
    {
        public static Task<T> ScheduleOnThreadPool<T>(this TaskFactory taskFactory,
                                                      Func<T> func,
                                                      CancellationToken cancellationToken)
        {
            // Passing TaskScheduler.Default keeps the work off TaskScheduler.Current;
            // PreferFairness, used only under a synchronization context, hints that
            // earlier-scheduled tasks should tend to run earlier.
            return taskFactory.StartNew(func,
                                        cancellationToken,
                                        SynchronizationContext.Current == null
                                            ? TaskCreationOptions.None
                                            : TaskCreationOptions.PreferFairness,
                                        TaskScheduler.Default);
        }

        public static Task<T> RunOnThreadPool<T>(this TaskFactory taskFactory,
                                                 Func<T> func,
                                                 CancellationToken cancellationToken)
        {
            // Inline, func runs before this returns, the token is not checked, and an exception
            // from func reaches the caller directly instead of being stored in the task; when
            // queued, a canceled token gives a canceled task without calling func.
            return SynchronizationContext.Current == null
                       ? taskFactory.CreateCompleted(func())
                       : taskFactory.ScheduleOnThreadPool(func, cancellationToken);
        }

        public static Task<T> ScheduleOnThreadPool<T>(this TaskFactory taskFactory, Func<T> func)
        {
            return taskFactory.ScheduleOnThreadPool(func, CancellationToken.None);
        }

        public static Task<T> RunOnThreadPool<T>(this TaskFactory taskFactory, Func<T> func)
        {
            return taskFactory.RunOnThreadPool(func, CancellationToken.None);
        }

        public static Task<T> ScheduleOnThreadPool<T>(this TaskFactory taskFactory,
                                                      Func<Task<T>> func,
                                                      CancellationToken cancellationToken)
        {
            // The outer task completes when func hands back its task; Unwrap turns the
            // Task<Task<T>> into a single Task<T> for that inner work.
            return ThreadingExtensions.Unwrap<T>(taskFactory.ScheduleOnThreadPool<Task<T>>(func, cancellationToken),
                                                 TaskScheduler.Default);
        }

        public static Task<T> RunOnThreadPool<T>(this TaskFactory taskFactory,
                                                 Func<Task<T>> func,
                                                 CancellationToken cancellationToken)
        {
            return ThreadingExtensions.Unwrap<T>(taskFactory.RunOnThreadPool<Task<T>>(func, cancellationToken),
                                                 TaskScheduler.Default);
        }

        public static Task<T> ScheduleOnThreadPool<T>(this TaskFactory taskFactory, Func<Task<T>> func)
        {
            return ThreadingExtensions.Unwrap<T>(taskFactory.ScheduleOnThreadPool<Task<T>>(func, CancellationToken.None),
                                                 TaskScheduler.Default);
        }

        public static Task<T> RunOnThreadPool<T>(this TaskFactory taskFactory, Func<Task<T>> func)
        {
            return ThreadingExtensions.Unwrap<T>(taskFactory.RunOnThreadPool<Task<T>>(func, CancellationToken.None),
                                                 TaskScheduler.Default);
        }

        public static Task ScheduleOnThreadPool(this TaskFactory taskFactory,
                                                Action action,
                                                CancellationToken cancellationToken)
        {
            // Returning null as object lets the action reuse the Func<T> overload; the
            // Task<object> is exposed as a plain Task.
            return taskFactory.ScheduleOnThreadPool(() =>
                                                    {
                                                        action();
                                                        return (object) null;
                                                    },
                                                    cancellationToken);
        }

        public static Task RunOnThreadPool(this TaskFactory taskFactory,
                                           Action action,
                                           CancellationToken cancellationToken)
        {
            // With this adapter, when no synchronization context is present the action runs inline
            // and its exceptions reach the caller directly.
            return taskFactory.RunOnThreadPool(() =>
                                               {
                                                   action();
                                                   return (object) null;
                                               },
                                               cancellationToken);
        }

        public static Task ScheduleOnThreadPool(this TaskFactory taskFactory, Action action)
        {
            return taskFactory.ScheduleOnThreadPool(action, CancellationToken.None);
        }

        public static Task RunOnThreadPool(this TaskFactory taskFactory, Action action)
        {
            return taskFactory.RunOnThreadPool(action, CancellationToken.None);
        }

        public static Task ScheduleOnThreadPool(this TaskFactory taskFactory,
                                                Func<Task> func,
                                                CancellationToken cancellationToken)
        {
            // Non-generic counterpart: the returned Task is scheduled as a Task<Task> and
            // flattened.
            return ThreadingExtensions.Unwrap(taskFactory.ScheduleOnThreadPool<Task>(func, cancellationToken),
                                              TaskScheduler.Default);
        }

        public static Task RunOnThreadPool(this TaskFactory taskFactory,
                                           Func<Task> func,
                                           CancellationToken cancellationToken)
        {
            return ThreadingExtensions.Unwrap(taskFactory.RunOnThreadPool<Task>(func, cancellationToken),
                                              TaskScheduler.Default);
        }

        public static Task ScheduleOnThreadPool(this TaskFactory taskFactory, Func<Task> func)
        {
            return ThreadingExtensions.Unwrap(taskFactory.ScheduleOnThreadPool<Task>(func, CancellationToken.None),
                                              TaskScheduler.Default);
        }

        public static Task RunOnThreadPool(this TaskFactory taskFactory, Func<Task> func)
        {
            return ThreadingExtensions.Unwrap(taskFactory.RunOnThreadPool<Task>(func, CancellationToken.None),
                                              TaskScheduler.Default);
        }

        /// <summary>
        /// Builds a task that has already run to completion with result, which may be null.
        /// </summary>
        public static Task<T> CreateCompleted<T>(this TaskFactory taskFactory, [CanBeNull] T result)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetResult(result);
            return tcs.Task;
        }

        /// <summary>
        /// Builds an already faulted task, so awaiting it rethrows exception; a null exception
        /// makes SetException throw ArgumentNullException.
        /// </summary>
        public static Task<T> CreateFaulted<T>(this TaskFactory taskFactory, Exception exception)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetException(exception);
            return tcs.Task;
        }
    }
}
