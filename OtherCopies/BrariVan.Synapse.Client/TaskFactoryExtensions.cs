/*
 * Extension methods on TaskFactory that either queue a delegate onto the default thread-pool
 * scheduler, or run it inline and hand back an already-finished task when the calling thread has
 * no SynchronizationContext. Every overload funnels into one of two core methods taking a Func<T>
 * and a CancellationToken: the Schedule family always ends in TaskFactory.StartNew, and the Run
 * family checks SynchronizationContext.Current before calling either that method or
 * CreateCompleted. Action overloads adapt to Func<object>, token-less overloads pass
 * CancellationToken.None, and task-returning overloads pass the produced outer task to Unwrap.
 * Every method throws ArgumentNullException for a null factory, and for a null delegate or
 * exception where one is taken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// Holds no state; besides the arguments, the only input is the SynchronizationContext.Current
    /// of the calling thread, read at call time.
    /// </summary>
    internal static class TaskFactoryExtensions
    {
        /// <summary>
        /// Core scheduling method: starts func as a new task on TaskScheduler.Default. The
        /// scheduler and creation options are passed explicitly, so the work runs on the thread
        /// pool even if the factory was built with another scheduler or other options. An exception
        /// from func faults the returned task instead of reaching the caller.
        /// </summary>
        [NotNull]
        public static Task<T> ScheduleOnThreadPool<T>(
            [NotNull] this TaskFactory taskFactory, [NotNull] Func<T> func, CancellationToken cancellationToken)
        {
            // These checks, like those in every method below, run before any work is queued or
            // run, so a null argument throws synchronously rather than faulting a returned task.
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            // The token goes to StartNew, so an already-cancelled token yields a Canceled task and
            // func never runs. PreferFairness, which hints that earlier-queued work should run
            // sooner, is requested only when the caller has a SynchronizationContext; otherwise
            // None is used. The trailing ?? throw raises InvalidOperationException if a null task
            // comes back.
            return taskFactory.StartNew<T>(func, cancellationToken, 
                SynchronizationContext.Current == null ? TaskCreationOptions.None : TaskCreationOptions.PreferFairness, 
                TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<T>,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Core inline-or-queue method: if the calling thread has no SynchronizationContext, func
        /// runs right here and its value is wrapped by CreateCompleted; otherwise the work is
        /// queued through ScheduleOnThreadPool with the same token.
        /// </summary>
        [NotNull]
        public static Task<T> RunOnThreadPool<T>([NotNull] this TaskFactory taskFactory, [NotNull] Func<T> func, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            // In the inline branch the token is never consulted, and an exception from func
            // propagates straight to the caller instead of surfacing as a faulted task. Example:
            // on a thread with no context, RunOnThreadPool(() => 42) calls the lambda at once and
            // returns a task whose Result is already 42; on a thread with a context, the same call
            // returns a pending task that a pool thread completes with 42.
            return (SynchronizationContext.Current == null ? taskFactory.CreateCompleted(func()) : taskFactory.ScheduleOnThreadPool(func, cancellationToken)) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<T>,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Token-less form of the core scheduling method; passing CancellationToken.None means the
        /// task cannot be cancelled before it starts.
        /// </summary>
        [NotNull]
        public static Task<T> ScheduleOnThreadPool<T>([NotNull] this TaskFactory taskFactory, [NotNull] Func<T> func)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.ScheduleOnThreadPool(func, CancellationToken.None) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<T>)' is null.");
        }

        /// <summary>
        /// Token-less form of the inline-or-queue method; like it, this may execute func on the
        /// calling thread before returning.
        /// </summary>
        [NotNull]
        public static Task<T> RunOnThreadPool<T>([NotNull] this TaskFactory taskFactory, [NotNull] Func<T> func)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.RunOnThreadPool(func, CancellationToken.None) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<T>)' is null.");
        }

        /// <summary>
        /// Overload for delegates that themselves return Task&lt;T&gt;. The core method runs with
        /// Task&lt;T&gt; as its type argument, producing a Task&lt;Task&lt;T&gt;&gt; whose result
        /// is the task func returned.
        /// </summary>
        [NotNull]
        public static Task<T> ScheduleOnThreadPool<T>(
            [NotNull] this TaskFactory taskFactory, [NotNull] Func<Task<T>> func, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            // That outer task completes as soon as func hands back its task, not when the inner
            // task finishes. It is passed to Unwrap with TaskScheduler.Default to obtain the
            // Task<T> returned here.
            return taskFactory.ScheduleOnThreadPool<Task<T>>(func, cancellationToken).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task`1<T>>,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Task-returning form of the inline-or-queue method. With no SynchronizationContext, func
        /// is invoked on the calling thread; if it is an async method, its synchronous part up to
        /// the first incomplete await runs before this method returns. Its task is then wrapped in
        /// an already-completed outer task before Unwrap.
        /// </summary>
        [NotNull]
        public static Task<T> RunOnThreadPool<T>(
            [NotNull] this TaskFactory taskFactory, [NotNull] Func<Task<T>> func, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.RunOnThreadPool<Task<T>>(func, cancellationToken).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task`1<T>>,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Token-less form of the task-returning scheduling overload; passes
        /// CancellationToken.None.
        /// </summary>
        [NotNull]
        public static Task<T> ScheduleOnThreadPool<T>(
            [NotNull] this TaskFactory taskFactory, [NotNull] Func<Task<T>> func)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.ScheduleOnThreadPool<Task<T>>(func, CancellationToken.None).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task`1<T>>)' is null.");
        }

        /// <summary>
        /// Token-less form of the task-returning inline-or-queue overload; the inline branch still
        /// applies when the caller has no SynchronizationContext.
        /// </summary>
        [NotNull]
        public static Task<T> RunOnThreadPool<T>([NotNull] this TaskFactory taskFactory, [NotNull] Func<Task<T>> func)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.RunOnThreadPool<Task<T>>(func, CancellationToken.None).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task`1<T>>)' is null.");
        }

        /// <summary>
        /// Adapts an Action to the Func&lt;T&gt; core method by wrapping it in a lambda that
        /// returns object. The resulting Task&lt;object&gt; is returned as a plain Task, so callers
        /// only observe completion, fault or cancellation.
        /// </summary>
        [NotNull]
        public static Task ScheduleOnThreadPool([NotNull] this TaskFactory taskFactory, [NotNull] Action action, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action", "[NullGuard] action is null.");
            }
            return taskFactory.ScheduleOnThreadPool<object>(
                () =>
                {
                    action();
                    // Returning null lets the lambda fit Func<object>, so the Task<object> result
                    // is null once the action completes.
                    return null;
                }, 
                cancellationToken) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Action,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Action form of the inline-or-queue method. Without a SynchronizationContext the action
        /// runs on the calling thread, and any exception it throws reaches the caller immediately.
        /// </summary>
        [NotNull]
        public static Task RunOnThreadPool([NotNull] this TaskFactory taskFactory, [NotNull] Action action, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action", "[NullGuard] action is null.");
            }
            // Same null-returning wrapper as the scheduling overload, routed through the generic
            // inline-or-queue method.
            return taskFactory.RunOnThreadPool<object>(
                () =>
                {
                    action();
                    return null;
                }, 
                cancellationToken) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Action,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Token-less Action scheduling overload; passes CancellationToken.None to the Action
        /// overload that takes a token.
        /// </summary>
        [NotNull]
        public static Task ScheduleOnThreadPool([NotNull] this TaskFactory taskFactory, [NotNull] Action action)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action", "[NullGuard] action is null.");
            }
            return taskFactory.ScheduleOnThreadPool(action, CancellationToken.None) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Action)' is null.");
        }

        /// <summary>
        /// Token-less Action inline-or-queue overload; routes through the Action overload that
        /// takes a token, with CancellationToken.None.
        /// </summary>
        [NotNull]
        public static Task RunOnThreadPool([NotNull] this TaskFactory taskFactory, [NotNull] Action action)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action", "[NullGuard] action is null.");
            }
            return taskFactory.RunOnThreadPool(action, CancellationToken.None) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Action)' is null.");
        }

        /// <summary>
        /// Counterpart for delegates returning a plain Task. The core method runs with Task as its
        /// type argument, and the resulting Task&lt;Task&gt; is passed to Unwrap with
        /// TaskScheduler.Default.
        /// </summary>
        [NotNull]
        public static Task ScheduleOnThreadPool(
            [NotNull] this TaskFactory taskFactory, [NotNull] Func<Task> func, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            // As with the generic version, the outer task finishes when func returns its task, so
            // a cancelled token only prevents func from being called at all.
            return taskFactory.ScheduleOnThreadPool<Task>(func, cancellationToken).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task>,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Inline-or-queue counterpart for Task-returning delegates. With no
        /// SynchronizationContext, func is called on the current thread and its task flows through
        /// CreateCompleted before Unwrap.
        /// </summary>
        [NotNull]
        public static Task RunOnThreadPool(
            [NotNull] this TaskFactory taskFactory, [NotNull] Func<Task> func, CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.RunOnThreadPool<Task>(func, cancellationToken).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task>,System.Threading.CancellationToken)' is null.");
        }

        /// <summary>
        /// Token-less Task-returning scheduling overload; passes CancellationToken.None.
        /// </summary>
        [NotNull]
        public static Task ScheduleOnThreadPool([NotNull] this TaskFactory taskFactory, [NotNull] Func<Task> func)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.ScheduleOnThreadPool<Task>(func, CancellationToken.None).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::ScheduleOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task>)' is null.");
        }

        /// <summary>
        /// Token-less Task-returning inline-or-queue overload; passes CancellationToken.None, which
        /// the inline branch would not consult anyway.
        /// </summary>
        [NotNull]
        public static Task RunOnThreadPool([NotNull] this TaskFactory taskFactory, [NotNull] Func<Task> func)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (func == null)
            {
                throw new ArgumentNullException("func", "[NullGuard] func is null.");
            }
            return taskFactory.RunOnThreadPool<Task>(func, CancellationToken.None).Unwrap(TaskScheduler.Default) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.TaskFactoryExtensions::RunOnThreadPool(System.Threading.Tasks.TaskFactory,System.Func`1<System.Threading.Tasks.Task>)' is null.");
        }

        /// <summary>
        /// Builds a task already in the RanToCompletion state holding result. A null or default
        /// result is accepted, and no thread or scheduler is involved.
        /// </summary>
        [NotNull]
        public static Task<T> CreateCompleted<T>([NotNull] this TaskFactory taskFactory, T result)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            // A TaskCompletionSource lets the task be finished before it is handed out, so the
            // factory's scheduler and options play no part in it.
            var taskCompletionSource = new TaskCompletionSource<T>();
            // SetResult on a fresh source always succeeds, because no other completion has been
            // set yet.
            taskCompletionSource.SetResult(result);
            return taskCompletionSource.Task ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::CreateCompleted(System.Threading.Tasks.TaskFactory,T)' is null.");
        }

        /// <summary>
        /// Builds a task already in the Faulted state that carries the given exception. Awaiting it
        /// rethrows that exception, while Wait or Result throw it wrapped in an AggregateException.
        /// </summary>
        [NotNull]
        public static Task<T> CreateFaulted<T>([NotNull] this TaskFactory taskFactory, [NotNull] Exception exception)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory", "[NullGuard] taskFactory is null.");
            }
            if (exception == null)
            {
                throw new ArgumentNullException("exception", "[NullGuard] exception is null.");
            }
            var taskCompletionSource = new TaskCompletionSource<T>();
            // The source is new, so SetException is the only completion it receives and the task
            // is faulted before it is returned.
            taskCompletionSource.SetException(exception);
            return taskCompletionSource.Task ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T> BrariVan.Synapse.Client.TaskFactoryExtensions::CreateFaulted(System.Threading.Tasks.TaskFactory,System.Exception)' is null.");
        }
    }
}
