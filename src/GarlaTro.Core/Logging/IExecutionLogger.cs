/*
 * Records each stage of prerequisite processing as Start and Complete calls that share an integer
 * id. Start calls carry the input (prerequisite, metadata or expression) and, for evaluations, a
 * scope id; Complete calls carry the outcome. Providers are created behind proxies, and
 * BindProviderToProxy links a provider id to the proxy id that requested it. The logger exposes a
 * TaskScheduler and is disposable.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Logging
{
    internal interface IExecutionLogger : IDisposable
    {
        TaskScheduler Scheduler { get; }

        void StartProviderProxyProcessing(int providerProxyId, BasePrerequisite prerequisite);
        void CompleteProviderProxyProcessing(int providerProxyId);

        void StartProviderProcessing(int providerId, PrerequisiteProviderMetadata metadata);
        /// <summary>
        /// The overloads separate a failed creation, which passes the exception, from a successful
        /// one, which passes the created provider instance.
        /// </summary>
        void CompleteProviderProcessing(int providerId, Exception error);
        void CompleteProviderProcessing(int providerId, object provider);

        void BindProviderToProxy(int providerProxyId, int providerId);

        void StartCallbackContextProcessing(int callbackContextEvaluationId, int scopeId, PrerequisiteMetadata metadata);
        void CompleteCallbackContextProcessing(int callbackContextEvaluationId, IPrerequisiteCallbackContext callbackContext);

        void StartPermissionExpressionProcessing(int permissionEvaluationId, int scopeId, BasePrerequisiteExpression permissionExpression);
        void CompletePermissionExpressionProcessing(int permissionEvaluationId, bool result);

        void StartObservablePermissionExpressionProcessing(int permissionEvaluationId, int scopeId, BasePrerequisiteExpression permissionExpression);
        void CompleteObservablePermissionExpressionProcessing(int permissionEvaluationId, IObservable<bool> observablePermission);

        void StartPermissionProcessing(int permissionEvaluationId, int providerProxyId, int scopeId, BasePrerequisite prerequisite);
        void CompletePermissionProcessing(int permissionEvaluationId, bool result);

        void StartObservablePermissionProcessing(int permissionEvaluationId, int providerProxyId, int scopeId, BasePrerequisite prerequisite);
        void CompleteObservablePermissionProcessing(int permissionEvaluationId, IObservable<bool> isPermittedObservable);

        void StartValueProcessing(int valueEvaluationId, int providerProxyId, int scopeId, BasePrerequisite prerequisite);
        /// <summary>
        /// Value evaluation also ends either with the produced string or with the error.
        /// </summary>
        void CompleteValueProcessing(int valueEvaluationId, string value);
        void CompleteValueProcessing(int valueEvaluationId, Exception error);
    }
}
