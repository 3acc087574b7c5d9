/*
 * Reports failures of prerequisite providers to an exception handling strategy, and gives
 * permission evaluations shared empty scopes that log nothing. A per-thread stack records which
 * provider evaluation is under way. LogPrerequisiteProviderEvaluation creates a scope, its
 * BeginScope pushes it onto the stack, and disposing it pops it again.
 * LogCallbackContextEvaluation and the decorator proxy both read the top of that stack. The proxy
 * wraps value lookups so that a failure raised while a provider scope is active is wrapped in
 * PrerequisiteProviderException and handed to the handler, unless the prerequisite already reports
 * as faulted. Dispose releases the thread-local stack, so scopes cannot be begun or ended after
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Providers;

namespace GarlaTro.Core.Logging
{

    public sealed class ExceptionPrerequisiteRepositoryLoggingStrategy : IPrerequisiteRepositoryLoggingStrategy, IDisposable
    {

        /// <summary>
        /// Only the handling strategy is guarded; the scheduler is stored as given and later used
        /// to run the continuations that observe asynchronous results.
        /// </summary>
        public ExceptionPrerequisiteRepositoryLoggingStrategy(IExceptionHandlingStrategy exceptionHandlingStrategy, TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, nameof(exceptionHandlingStrategy));

            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _backgroundTaskScheduler = backgroundTaskScheduler;

            // Each thread lazily gets its own empty stack, so a scope begun on one thread is not
            // seen by lookups made on another thread.
            _prerequisiteProviderStack = new ThreadLocal<Stack<PrerequisiteProviderLoggingScope>>(() => new Stack<PrerequisiteProviderLoggingScope>());
        }

        /// <summary>
        /// Permission evaluations are not tracked by this strategy; the shared empty scope ignores
        /// Complete and Dispose.
        /// </summary>
        public ILoggingScope<bool> LogPermissionEvaluation(BasePrerequisiteExpression expression)
        {
            return LoggingScopeExtensions.Empty<bool>();
        }

        public ILoggingScope<Task<bool>> LogAsyncPermissionEvaluation(BasePrerequisiteExpression expression)
        {
            return LoggingScopeExtensions.Empty<Task<bool>>();
        }

        public ILoggingScope<IObservable<bool>> LogObservablePermissionEvaluation(BasePrerequisiteExpression expression)
        {
            return LoggingScopeExtensions.Empty<IObservable<bool>>();
        }

        /// <summary>
        /// Returns the innermost provider scope begun on the current thread, so a callback context
        /// evaluated inside a provider evaluation is reported against that provider; with no active
        /// scope the empty scope is returned.
        /// </summary>
        public ILoggingScope<Task<IPrerequisiteCallbackContext>> LogCallbackContextEvaluation(PrerequisiteMetadata metadata)
        {
            var scope = GetPrerequisiteProviderLoggingScope();

            return scope ?? LoggingScopeExtensions.Empty<Task<IPrerequisiteCallbackContext>>();
        }

        public IPrerequisiteProviderLoggingScope LogPrerequisiteProviderEvaluation(PrerequisiteProviderMetadata metadata)
        {
            // The new scope is not visible to lookups until its BeginScope is called.
            return new PrerequisiteProviderLoggingScope(metadata, this);
        }

        public IPrerequisiteProviderDecoratorProxy DecoratePrerequisiteProviderProxy(BasePrerequisite prerequisite, IPrerequisiteProviderDecoratorProxy prerequisiteProviderDecoratorProxy)
        {
            // The empty prerequisite is passed through undecorated, so lookups for it never reach
            // the error reporting in the proxy.
            if (EmptyPrerequisite.Value.Equals(prerequisite))
            {
                return prerequisiteProviderDecoratorProxy;
            }

            return new PrerequisiteProviderDecoratorProxy(this, prerequisiteProviderDecoratorProxy);
        }

        public void Dispose()
        {
            _prerequisiteProviderStack.Dispose();
        }

        private void BeginPrerequisiteProviderScope(PrerequisiteProviderLoggingScope scope)
        {
            // Begin and End must pair on the same thread in last-in-first-out order, because each
            // ends by popping whatever is on top.
            _prerequisiteProviderStack.Value.Push(scope);
        }

        private void EndPrerequisiteProviderScope()
        {
            // Popping an empty stack throws InvalidOperationException, so an End without a
            // matching Begin on this thread fails.
            _prerequisiteProviderStack.Value.Pop();
        }

        private PrerequisiteProviderLoggingScope GetPrerequisiteProviderLoggingScope()
        {
            var stack = _prerequisiteProviderStack.Value;

            // Null tells callers that no provider evaluation is active on this thread.
            return stack.Count == 0 ? null : stack.Peek();
        }

        /// <summary>
        /// One scope object serves as the logging scope for a provider evaluation's error, provider
        /// result and callback context, and as the disposable that ends its place on the stack.
        /// </summary>
        private sealed class PrerequisiteProviderLoggingScope : ILoggingScope<Task<IPrerequisiteCallbackContext>>, ILoggingScope<Exception>, ILoggingScope<object>, IPrerequisiteProviderLoggingScope
        {
            private readonly PrerequisiteProviderMetadata _metadata;
            private readonly ExceptionPrerequisiteRepositoryLoggingStrategy _owner;

            public PrerequisiteProviderLoggingScope(PrerequisiteProviderMetadata metadata, ExceptionPrerequisiteRepositoryLoggingStrategy owner)
            {
                _metadata = metadata;
                _owner = owner;
            }

            public PrerequisiteProviderMetadata Metadata
            {
                get { return _metadata; }
            }

            public void Complete(Exception error)
            {
                // An error that is already a PrerequisiteProviderException is forwarded unchanged;
                // any other error is wrapped with the provider's description so the handler can
                // tell which provider failed.
                var handler = _owner._exceptionHandlingStrategy;

                var exception = error as PrerequisiteProviderException;

                if (exception == null)
                {
                    exception = new PrerequisiteProviderException(_metadata.GetDescription(), error);
                }

                handler.HandleError(exception);
            }

            public void Complete(object provider)
            {
            }

            public void Complete(Task<IPrerequisiteCallbackContext> callbackContextTask)
            {
                // Completion of the callback context task is observed on the owner's background
                // scheduler instead of blocking the caller.
                callbackContextTask.ContinueSynchronouslyWith(OnCallbackContextCompleted, _owner._backgroundTaskScheduler);
            }

            public IDisposable BeginScope()
            {
                // Once pushed, this scope is what the proxy and LogCallbackContextEvaluation find
                // on this thread until the returned object, which is this scope itself, is
                // disposed.
                _owner.BeginPrerequisiteProviderScope(this);

                return this;
            }

            public void Dispose()
            {
                _owner.EndPrerequisiteProviderScope();
            }

            private void OnCallbackContextCompleted(Task<IPrerequisiteCallbackContext> callbackContextTask)
            {
            }
        }

        private sealed class PrerequisiteProviderDecoratorProxy : BasePrerequisiteProviderProxyDecorator
        {
            private readonly ExceptionPrerequisiteRepositoryLoggingStrategy _owner;

            public PrerequisiteProviderDecoratorProxy(ExceptionPrerequisiteRepositoryLoggingStrategy owner,
                IPrerequisiteProviderDecoratorProxy inner)
                : base(inner)
            {
                _owner = owner;
            }

            public override T GetValue<T>(BasePrerequisite prerequisite)
            {
                // With an active scope, a synchronous failure is reported and then rethrown with
                // `throw;`, so the original stack trace survives; with no scope the call goes
                // straight to the inner proxy.
                var scope = _owner.GetPrerequisiteProviderLoggingScope();

                if (scope != null)
                {
                    try
                    {
                        var result = Inner.GetValue<T>(prerequisite);

                        return result;
                    }
                    catch (Exception error)
                    {
                        HandleError(scope, prerequisite, error);

                        throw;
                    }
                }

                return Inner.GetValue<T>(prerequisite);
            }

            public override Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
            {
                var task = Inner.GetValueAsync<T>(prerequisite);

                // The scope is read on the calling thread and captured by the continuation, so the
                // later report still names this provider even if the task completes on another
                // thread.
                var scope = _owner.GetPrerequisiteProviderLoggingScope();

                if (scope != null)
                {
                    // NotOnRanToCompletion together with NotOnCanceled lets the continuation run
                    // only when the task faults; the caller gets the inner task itself, so the
                    // failure still reaches it and the continuation only reports it.
                    task.ContinueWith(_ => OnValueCompleted(scope, prerequisite, _),
                        CancellationToken.None,
                        TaskContinuationOptions.NotOnRanToCompletion
                        | TaskContinuationOptions.NotOnCanceled
                        | TaskContinuationOptions.ExecuteSynchronously,
                        _owner._backgroundTaskScheduler);
                }

                return task;
            }

            public override Task GetValueAsync(BasePrerequisite prerequisite)
            {
                var task = Inner.GetValueAsync(prerequisite);

                var scope = _owner.GetPrerequisiteProviderLoggingScope();

                if (scope != null)
                {
                    // Same rule as the generic overload: only a faulted task triggers a report.
                    task.ContinueWith(_ => OnValueCompleted(scope, prerequisite, _),
                        CancellationToken.None,
                        TaskContinuationOptions.NotOnRanToCompletion
                        | TaskContinuationOptions.NotOnCanceled
                        | TaskContinuationOptions.ExecuteSynchronously,
                        _owner._backgroundTaskScheduler);
                }

                return task;
            }

            private void OnValueCompleted(PrerequisiteProviderLoggingScope scope, BasePrerequisite prerequisite, Task resultTask)
            {
                if (resultTask.Exception != null)
                {
                    // Flatten unwraps nested AggregateExceptions; for example
                    // AggregateException(AggregateException(X)) yields X, and only this first
                    // inner exception is reported.
                    var exception = resultTask.Exception.Flatten().InnerException;

                    HandleError(scope, prerequisite, exception);
                }
            }

            private void HandleError(PrerequisiteProviderLoggingScope scope, BasePrerequisite prerequisite, Exception error)
            {
                // Nothing is reported when this proxy's GetIsFaulted says the prerequisite is
                // faulted; otherwise the error is wrapped with the provider description and a
                // message naming the prerequisite.
                if (!this.GetIsFaulted(prerequisite))
                {
                    var message = @"Faulted prerequisite: " + prerequisite;

                    var exception = new PrerequisiteProviderException(scope.Metadata.GetDescription(), error, message);

                    _owner._exceptionHandlingStrategy.HandleError(exception);
                }
            }
        }

        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly TaskScheduler _backgroundTaskScheduler;

        /// <summary>
        /// The top of each thread's stack is the innermost provider evaluation running on that
        /// thread.
        /// </summary>
        private readonly ThreadLocal<Stack<PrerequisiteProviderLoggingScope>> _prerequisiteProviderStack;
    }

}
