/*
 * Defers prerequisite queries until a real provider is supplied, then replays them against it.
 * Each query method checks the stored provider under SyncRoot. While no provider is set, it
 * records an invocation object that captures the caller's instance-context scope, queues it, and
 * returns that invocation's pending task or a flattened observable. Once a provider is set, calls
 * go straight to it. Apply sets the provider once, takes the queue and starts every queued
 * invocation through the shared task factory, where each runs inside its captured scope. The
 * blocking methods wait on the results of their async counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    internal sealed class PrerequisiteProviderAggregator : IPrerequisiteProviderAggregator, IPrerequisiteProviderDecorator
    {
        /// <summary>
        /// Both dependencies serve the queued path: the context factory captures scopes at call
        /// time, and the task factory supplies the scheduler and cancellation token used when
        /// queued calls are replayed.
        /// </summary>
        public PrerequisiteProviderAggregator(IInstanceContextFactory contextScopeFactory, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory", null);
            Guard.ArgumentIsNotNull(contextScopeFactory, "contextScopeFactory", null);
            _contextScopeFactory = contextScopeFactory;
            _taskFactory = taskFactory;
        }

        public void Apply(IPrerequisiteProviderDecorator provider)
        {
            Guard.ArgumentIsNotNull(provider, "provider", null);
            List<IInvocation> list = null;
            // Only the first Apply takes effect: under the lock it stores the provider and swaps
            // the pending list for a fresh one. A later Apply finds _provider already set, leaves
            // list null and replays nothing.
            lock (SyncRoot)
            {
                if (_provider == null)
                {
                    _provider = provider;
                    list = _invocations;
                    _invocations = new List<IInvocation>();
                }
            }
            // Replay happens outside the lock, so starting the invocations does not hold SyncRoot;
            // calls arriving meanwhile already see _provider and bypass the queue.
            if (list != null)
            {
                foreach (IInvocation item in list)
                {
                    // Each item starts its own task; callers receive results through the tasks
                    // they were handed earlier.
                    item.Apply(provider, _taskFactory);
                }
            }
        }

        public bool GetIsFaulted(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            // Blocks the caller until the async path finishes, which before Apply means waiting
            // for Apply and the replayed task; a failure surfaces wrapped in the
            // AggregateException thrown by Task.Result.
            return GetIsFaultedAsync(prerequisite).Result;
        }

        public Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            lock (SyncRoot)
            {
                // The null check and the enqueue share one lock with Apply, so each call is either
                // queued before Apply takes the list or sees the provider; no call is lost between
                // the two.
                if (_provider == null)
                {
                    // The scope is captured now, on the caller's thread, so the replayed query
                    // later runs in the caller's context rather than in whatever context Apply
                    // runs in.
                    GetIsFaultedAsyncInvocation getIsFaultedAsyncInvocation = new GetIsFaultedAsyncInvocation(prerequisite, _contextScopeFactory.CaptureScope());
                    AddInvocation(getIsFaultedAsyncInvocation);
                    return getIsFaultedAsyncInvocation.Task;
                }
            }
            // Reached only when _provider was set at check time; it is assigned once and never
            // cleared, so reading it after leaving the lock gives the same provider.
            return _provider.GetIsFaultedAsync(prerequisite);
        }

        public bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            return GetIsPermittedAsync(prerequisite).Result;
        }

        public IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            lock (SyncRoot)
            {
                if (_provider == null)
                {
                    // Observation invocations build a cold task tied to the task factory's
                    // cancellation token, so a cancellation before Apply leaves that task
                    // unstarted.
                    ObservePermissionInvocation item = new ObservePermissionInvocation(prerequisite, _taskFactory.CancellationToken, _contextScopeFactory.CaptureScope());
                    AddInvocation(item);
                    // The task yields an observable once replayed; ToObservable plus SelectMany
                    // flattens it so subscribers receive the provider's values directly, and
                    // nothing is emitted before Apply runs.
                    return item.Task.ToObservable().SelectMany((IObservable<bool> observable) => observable);
                }
            }
            return _provider.ObservePermission(prerequisite);
        }

        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            lock (SyncRoot)
            {
                if (_provider == null)
                {
                    GetIsPermittedAsyncInvocation getIsPermittedAsyncInvocation = new GetIsPermittedAsyncInvocation(prerequisite, _contextScopeFactory.CaptureScope());
                    AddInvocation(getIsPermittedAsyncInvocation);
                    return getIsPermittedAsyncInvocation.Task;
                }
            }
            return _provider.GetIsPermittedAsync(prerequisite);
        }

        public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            lock (SyncRoot)
            {
                if (_provider == null)
                {
                    GetValueAsyncInvocation<T> getValueAsyncInvocation = new GetValueAsyncInvocation<T>(prerequisite, _contextScopeFactory.CaptureScope());
                    AddInvocation(getValueAsyncInvocation);
                    return getValueAsyncInvocation.Task;
                }
            }
            return _provider.GetValueAsync<T>(prerequisite);
        }

        public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            lock (SyncRoot)
            {
                if (_provider == null)
                {
                    ObserveValueInvocation<T> item = new ObserveValueInvocation<T>(prerequisite, _taskFactory.CancellationToken, _contextScopeFactory.CaptureScope());
                    AddInvocation(item);
                    return item.Task.ToObservable().SelectMany((IObservable<T> observable) => observable);
                }
            }
            return _provider.ObserveValue<T>(prerequisite);
        }

        public T GetValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            return GetValueAsync<T>(prerequisite).Result;
        }

        /// <summary>
        /// Must be called while holding SyncRoot, because Apply swaps _invocations under the same
        /// lock.
        /// </summary>
        private void AddInvocation(IInvocation invocation)
        {
            _invocations.Add(invocation);
        }

        /// <summary>
        /// Base for queued observations: wraps the provider call in a cold Task&lt;T&gt; that Apply
        /// starts, so a result handle exists through Task from the moment the invocation is queued.
        /// </summary>
        private abstract class BaseInvocation<T> : IInvocation
        {
            /// <summary>
            /// One cached static delegate receives the instance as task state, so no closure is
            /// allocated per invocation.
            /// </summary>
            private static readonly Func<object, T> ExecuteFunction = Execute;

            private readonly Task<T> _task;

            private readonly BasePrerequisite _prerequisite;

            private readonly IInstanceContextScope _contextScope;

            private IPrerequisiteProviderDecorator _provider;

            public Task<T> Task => _task;

            protected BaseInvocation(BasePrerequisite prerequisite, CancellationToken cancellationToken, IInstanceContextScope contextScope)
            {
                _prerequisite = prerequisite;
                _contextScope = contextScope;
                _task = new Task<T>(ExecuteFunction, this, cancellationToken);
            }

            public void Apply(IPrerequisiteProviderDecorator provider, TaskFactory taskFactory)
            {
                // _provider is written before Start so the task body sees it. The Created check
                // skips tasks that can no longer start, such as ones canceled through the token,
                // because Start throws on them.
                _provider = provider;
                if (_task.Status == TaskStatus.Created)
                {
                    _task.Start(taskFactory.Scheduler);
                }
            }

            private static T Execute(object parameter)
            {
                BaseInvocation<T> baseInvocation = (BaseInvocation<T>)parameter;
                // Opens the scope captured at queue time for the duration of the provider call and
                // disposes it afterwards.
                using (baseInvocation._contextScope.BeginScope())
                {
                    return baseInvocation.Execute(baseInvocation._provider, baseInvocation._prerequisite);
                }
            }

            protected abstract T Execute(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite);
        }

        private sealed class ObservePermissionInvocation : BaseInvocation<IObservable<bool>>
        {
            public ObservePermissionInvocation(BasePrerequisite prerequisite, CancellationToken cancellationToken, IInstanceContextScope contextScope)
                : base(prerequisite, cancellationToken, contextScope)
            {
            }

            protected override IObservable<bool> Execute(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                return provider.ObservePermission(prerequisite);
            }
        }

        private sealed class ObserveValueInvocation<T> : BaseInvocation<IObservable<T>>
        {
            public ObserveValueInvocation(BasePrerequisite prerequisite, CancellationToken cancellationToken, IInstanceContextScope contextScope)
                : base(prerequisite, cancellationToken, contextScope)
            {
            }

            protected override IObservable<T> Execute(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                return provider.ObserveValue<T>(prerequisite);
            }
        }

        /// <summary>
        /// Base for queued async queries: the returned task comes from a TaskCompletionSource that
        /// is settled when the provider's own task completes, not from a task started directly.
        /// </summary>
        private abstract class BaseAsyncInvocation<T> : IInvocation
        {
            private static readonly Action<object> ExecuteFunction = Execute;

            private readonly TaskCompletionSource<T> _taskSource;

            private readonly IInstanceContextScope _contextScope;

            private IPrerequisiteProviderDecorator _provider;

            private TaskFactory _taskFactory;

            public Task<T> Task => _taskSource.Task;

            protected BaseAsyncInvocation(BasePrerequisite prerequisite, IInstanceContextScope contextScope)
            {
                _contextScope = contextScope;
                // The prerequisite is kept as the completion source's AsyncState instead of a
                // field, and Execute reads it back from Task.AsyncState.
                _taskSource = new TaskCompletionSource<T>(prerequisite);
            }

            public void Apply(IPrerequisiteProviderDecorator provider, TaskFactory taskFactory)
            {
                // Provider and factory are stored before StartNew, because Execute and the
                // continuation read both fields.
                _provider = provider;
                _taskFactory = taskFactory;
                taskFactory.StartNew(ExecuteFunction, this);
            }

            private static void Execute(object parameter)
            {
                BaseAsyncInvocation<T> baseAsyncInvocation = (BaseAsyncInvocation<T>)parameter;
                using (baseAsyncInvocation._contextScope.BeginScope())
                {
                    try
                    {
                        // The scope covers only the call that starts the provider's task; the
                        // continuation that settles the completion source is scheduled through the
                        // stored task factory.
                        baseAsyncInvocation.ExecuteAsync(baseAsyncInvocation._provider, (BasePrerequisite)baseAsyncInvocation.Task.AsyncState).ContinueWith(baseAsyncInvocation.OnValueCompleted, baseAsyncInvocation._taskFactory);
                    }
                    catch (Exception ex)
                    {
                        // A synchronous throw from ExecuteAsync faults the caller's task instead
                        // of escaping into the background task; TrySetException leaves an already
                        // settled source unchanged.
                        baseAsyncInvocation._taskSource.TrySetException(ex);
                    }
                }
            }

            private void OnValueCompleted(Task<T> valueTask)
            {
                // Hands the finished provider task to CopyToTaskCompletionSource, so the caller's
                // task settles from its outcome.
                valueTask.CopyToTaskCompletionSource(_taskSource);
            }

            protected abstract Task<T> ExecuteAsync(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite);
        }

        private sealed class GetValueAsyncInvocation<T> : BaseAsyncInvocation<T>
        {
            public GetValueAsyncInvocation(BasePrerequisite prerequisite, IInstanceContextScope contextScope)
                : base(prerequisite, contextScope)
            {
            }

            protected override Task<T> ExecuteAsync(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                return provider.GetValueAsync<T>(prerequisite);
            }
        }

        private sealed class GetIsPermittedAsyncInvocation : BaseAsyncInvocation<bool>
        {
            public GetIsPermittedAsyncInvocation(BasePrerequisite prerequisite, IInstanceContextScope contextScope)
                : base(prerequisite, contextScope)
            {
            }

            protected override Task<bool> ExecuteAsync(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                return provider.GetIsPermittedAsync(prerequisite);
            }
        }

        private sealed class GetIsFaultedAsyncInvocation : BaseAsyncInvocation<bool>
        {
            public GetIsFaultedAsyncInvocation(BasePrerequisite prerequisite, IInstanceContextScope contextScope)
                : base(prerequisite, contextScope)
            {
            }

            protected override Task<bool> ExecuteAsync(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                return provider.GetIsFaultedAsync(prerequisite);
            }
        }

        /// <summary>
        /// Common shape of the queued calls, so Apply can replay a mixed list without knowing their
        /// result types.
        /// </summary>
        private interface IInvocation
        {
            void Apply(IPrerequisiteProviderDecorator provider, TaskFactory taskFactory);
        }

        private readonly IInstanceContextFactory _contextScopeFactory;

        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Guards _provider and _invocations together.
        /// </summary>
        private readonly object SyncRoot = new object();

        /// <summary>
        /// Holds calls made before Apply. It is replaced rather than cleared, so the list taken by
        /// Apply can be iterated without the lock.
        /// </summary>
        private List<IInvocation> _invocations = new List<IInvocation>();

        /// <summary>
        /// Null until the first Apply and never reset afterwards.
        /// </summary>
        private IPrerequisiteProviderDecorator _provider;
    }
}
