/*
 * Logging scope for one permission-expression evaluation. The constructor writes the start entry,
 * and one of the Complete overloads writes the result: at once for a bool, or after a Task<bool>
 * finishes.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Logging
{
    internal sealed class PermissionExpressionEvaluationLoggingScope
        : BaseLoggingScope, ILoggingScope<bool>, ILoggingScope<Task<bool>>
    {
        public PermissionExpressionEvaluationLoggingScope(BasePrerequisiteExpression permissionExpression,
            IExecutionLogger logger, ILoggingScopeIdController loggingScopeIdController)
            : base(logger, loggingScopeIdController)
        {
            Guard.ArgumentIsNotNull(permissionExpression, "permissionExpression");

            // Logged under this scope's EvaluationId together with the controller's current scope
            // id, which ties the start entry to the enclosing evaluation.
            logger.StartPermissionExpressionProcessing(EvaluationId,
                loggingScopeIdController.CurrentScopeId, permissionExpression);
        }

        public void Complete(bool result)
        {
            Logger.CompletePermissionExpressionProcessing(EvaluationId, result);
        }

        public void Complete(Task<bool> result)
        {
            Guard.ArgumentIsNotNull(result, "result");

            // The result entry is written from a continuation on Logger.Scheduler, which reads
            // task.Result once the task has finished.
            result.ContinueSynchronouslyWith(OnCompletePermissionProcessing, Logger.Scheduler);
        }

        private void OnCompletePermissionProcessing(Task<bool> task)
        {
            Logger.CompletePermissionExpressionProcessing(EvaluationId, task.Result);
        }
    }
}
