/*
 * Decorator around a prerequisite provider proxy that writes a start entry and a completion entry
 * around each permission or value call it forwards to Inner. Every call gets a fresh id from the
 * scope-id controller and is logged with the proxy's own id and the current scope id, which link
 * the entry to the proxy and to the enclosing evaluation. The proxy itself is logged as started on
 * construction and as completed when the provider's fault check finishes. Asynchronous results are
 * logged from continuations on the logger's scheduler, while the caller receives the original task
 * or observable.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Providers;

namespace GarlaTro.Core.Logging
{
    internal sealed class PrerequisiteProviderProxyDecoratorLoggingScope : BasePrerequisiteProviderProxyDecorator
    {
        private readonly IExecutionLogger _logger;
        private readonly ILoggingScopeIdController _loggingScopeIdController;
        private readonly int _providerProxyId;

        public PrerequisiteProviderProxyDecoratorLoggingScope(BasePrerequisite prerequisite,
            IPrerequisiteProviderDecoratorProxy provider, IExecutionLogger logger,
            ILoggingScopeIdController loggingScopeIdController)
            : base(provider)
        {
            Guard.ArgumentIsNotNull(logger, "logger");
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            Guard.ArgumentIsNotNull(loggingScopeIdController, "loggingScopeIdController");

            _logger = logger;
            _loggingScopeIdController = loggingScopeIdController;

            // The proxy id is generated once and reused in every entry this decorator writes.
            _providerProxyId = loggingScopeIdController.GenerateScopeId();
            logger.StartProviderProxyProcessing(_providerProxyId, prerequisite);

            // The proxy-complete entry depends only on GetIsFaultedAsync finishing, whatever its
            // result, because the continuation ignores its argument.
            provider.GetIsFaultedAsync(prerequisite).ContinueSynchronouslyWith(_ => OnCompleted(), logger.Scheduler);
        }

        public override void RegisterProviderTask(Task<IPrerequisiteProviderDecorator> prerequisiteProviderTask)
        {
            int currentScopeId = _loggingScopeIdController.CurrentScopeId;
            // A current scope id of zero or less is not bound; otherwise the proxy is linked to
            // the evaluation that registered the provider task. The task is registered with Inner
            // in both cases.
            if (currentScopeId > 0)
            {
                _logger.BindProviderToProxy(_providerProxyId, currentScopeId);
            }
            Inner.RegisterProviderTask(prerequisiteProviderTask);
        }

        public override bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            // The start is logged before Inner is called, so the start stamp precedes the work. An
            // exception from Inner leaves no completion entry for this id.
            int permissionEvaluationId = StartPermissionProcessing(prerequisite);

            bool permission = Inner.GetIsPermitted(prerequisite);
            
            CompletePermissionProcessing(permissionEvaluationId, permission);

            return permission;
        }

        public override Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            int permissionEvaluationId = StartPermissionProcessing(prerequisite);

            Task<bool> task = Inner.GetIsPermittedAsync(prerequisite);

            // The continuation only logs; the caller gets the same task that Inner returned, not
            // the continuation.
            task.ContinueSynchronouslyWith(t => CompletePermissionProcessing(permissionEvaluationId, t.Result), _logger.Scheduler);

            return task;
        }

        public override IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            int permissionEvaluationId = StartObservablePermissionProcessing(prerequisite);

            IObservable<bool> observable = Inner.ObservePermission(prerequisite);

            // Completion is logged as soon as the observable is obtained, before anything
            // subscribes, and the observable itself is handed to the logger.
            CompleteObservablePermissionProcessing(permissionEvaluationId, observable);

            return observable;
        }

        public override Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            int valueEvaluationId = StartValueProcessing(prerequisite);

            Task<T> task = Inner.GetValueAsync<T>(prerequisite);

            task.ContinueSynchronouslyWith(t => CompleteValueProcessing(valueEvaluationId, t), _logger.Scheduler);

            return task;
        }

        public override T GetValue<T>(BasePrerequisite prerequisite)
        {
            int valueEvaluationId = StartValueProcessing(prerequisite);

            // On failure the exception is logged as the value outcome and then rethrown unchanged
            // with throw, which keeps its stack trace.
            try
            {
                var value = Inner.GetValue<T>(prerequisite);

                CompleteValueProcessing(valueEvaluationId, value);

                return value;
            }
            catch (Exception e)
            {
                CompleteValueProcessing(valueEvaluationId, e);
                throw;
            }
        }

        private void OnCompleted()
        {
            _logger.CompleteProviderProxyProcessing(_providerProxyId);
        }

        private int StartPermissionProcessing(BasePrerequisite prerequisite)
        {
            int currentScopeId = _loggingScopeIdController.CurrentScopeId;
            int permissionEvaluationId = _loggingScopeIdController.GenerateScopeId();

            _logger.StartPermissionProcessing(permissionEvaluationId, _providerProxyId, currentScopeId, prerequisite);

            return permissionEvaluationId;
        }

        private void CompletePermissionProcessing(int permissionEvaluationId, bool result)
        {
            _logger.CompletePermissionProcessing(permissionEvaluationId, result);
        }

        private int StartObservablePermissionProcessing(BasePrerequisite prerequisite)
        {
            int currentScopeId = _loggingScopeIdController.CurrentScopeId;
            int permissionEvaluationId = _loggingScopeIdController.GenerateScopeId();

            _logger.StartObservablePermissionProcessing(permissionEvaluationId, _providerProxyId, currentScopeId,
                prerequisite);

            return permissionEvaluationId;
        }
        
        private void CompleteObservablePermissionProcessing(int permissionEvaluationId, IObservable<bool> result)
        {
            _logger.CompleteObservablePermissionProcessing(permissionEvaluationId, result);
        }

        private int StartValueProcessing(BasePrerequisite prerequisite)
        {
            int currentScopeId = _loggingScopeIdController.CurrentScopeId;
            int valueProcessingId = _loggingScopeIdController.GenerateScopeId();

            _logger.StartValueProcessing(valueProcessingId, _providerProxyId, currentScopeId, prerequisite);

            return valueProcessingId;
        }
        
        private void CompleteValueProcessing<T>(int valueEvaluationId, Task<T> valueTask)
        {
            // A task with no exception is read through Result. For a faulted task, the exception
            // is flattened and its first inner exception is logged. For example, an
            // AggregateException that wraps another AggregateException around an
            // InvalidOperationException yields that InvalidOperationException.
            if (valueTask.Exception == null)
            {
                CompleteValueProcessing(valueEvaluationId, valueTask.Result);
                return;
            }

            var error = valueTask.Exception.Flatten().InnerException;
            CompleteValueProcessing(valueEvaluationId, error);
        }
        
        private void CompleteValueProcessing<T>(int valueEvaluationId, T value)
        {
            // Null values are logged as the text null; any other value goes through GetString.
            var stringValue = value != null ? GetString(value) : "null";
            _logger.CompleteValueProcessing(valueEvaluationId, stringValue);
        }

        private string GetString<T>(T value)
        {
            var type = typeof (T);

            try
            {
                // The type is the generic argument T, not the runtime type. Value types are logged
                // by their ToString text and reference types only by the name of T. For example,
                // an int 42 gives 42, while a string abc gives System.String.
                return type.IsValueType ? value.ToString() : type.ToString();
            }
            catch (Exception)
            {
                // A ToString that throws does not escape; a fixed error text naming the type is
                // logged instead.
                return string.Format("Error: string representation for the value of type [{0}] is not available", type);
            }
        }
        
        private void CompleteValueProcessing(int valueEvaluationId, Exception error)
        {
            _logger.CompleteValueProcessing(valueEvaluationId, error);
        }

    }
}
