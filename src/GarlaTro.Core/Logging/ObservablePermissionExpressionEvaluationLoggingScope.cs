/*
 * Logs the start of an observable permission-expression evaluation when it is constructed and its
 * completion when Complete is called, both under the same evaluation ID. The start entry carries
 * the scope ID that is current on the constructing thread.
 */
using System;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Logging
{

    internal sealed class ObservablePermissionExpressionEvaluationLoggingScope : BaseLoggingScope, ILoggingScope<IObservable<bool>>
    {
        public ObservablePermissionExpressionEvaluationLoggingScope(BasePrerequisiteExpression permissionExpression, IExecutionLogger logger,
            ILoggingScopeIdController loggingScopeIdController)
            : base(logger, loggingScopeIdController)
        {
            Guard.ArgumentIsNotNull(permissionExpression, nameof(permissionExpression));

            // The start is logged during construction, using the scope ID current on this thread
            // at that moment.
            logger.StartObservablePermissionExpressionProcessing(EvaluationId, loggingScopeIdController.CurrentScopeId, permissionExpression);
        }

        public void Complete(IObservable<bool> result)
        {
            // A null result throws before anything is logged, so no completion entry is written
            // for it.
            Guard.ArgumentIsNotNull(result, nameof(result));

            Logger.CompleteObservablePermissionExpressionProcessing(EvaluationId, result);
        }
    }

}
