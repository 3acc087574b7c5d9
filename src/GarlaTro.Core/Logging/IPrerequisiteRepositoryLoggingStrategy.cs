/*
 * Wraps each kind of prerequisite evaluation in a logging scope typed by that evaluation's result:
 * bool, Task of bool, observable bool, or the callback context task. Provider evaluation gets its
 * own scope type. Provider proxies are logged by decoration: the strategy receives a proxy and
 * returns one that callers use in its place. The strategy is disposable.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Providers;

namespace GarlaTro.Core.Logging
{
    public interface IPrerequisiteRepositoryLoggingStrategy : IDisposable
    {
        ILoggingScope<bool> LogPermissionEvaluation(BasePrerequisiteExpression expression);
        ILoggingScope<Task<bool>> LogAsyncPermissionEvaluation(BasePrerequisiteExpression expression);
        ILoggingScope<IObservable<bool>> LogObservablePermissionEvaluation(BasePrerequisiteExpression expression);

        ILoggingScope<Task<IPrerequisiteCallbackContext>> LogCallbackContextEvaluation(PrerequisiteMetadata metadata);

        IPrerequisiteProviderLoggingScope LogPrerequisiteProviderEvaluation(PrerequisiteProviderMetadata metadata);
        
        /// <summary>
        /// Takes the prerequisite together with the proxy, so the returned proxy can be tied to
        /// that prerequisite.
        /// </summary>
        IPrerequisiteProviderDecoratorProxy DecoratePrerequisiteProviderProxy(BasePrerequisite prerequisite, IPrerequisiteProviderDecoratorProxy prerequisiteProviderDecoratorProxy);        
    }
}
