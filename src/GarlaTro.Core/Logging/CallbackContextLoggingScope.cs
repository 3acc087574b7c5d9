/*
 * Logs the start of callback-context processing for one prerequisite when it is constructed, and
 * logs completion once the result task finishes. The completion log is written by a continuation
 * on the logger's scheduler, and it carries the same EvaluationId as the start entry.
 */
namespace GarlaTro.Core.Logging
{
    using System.Threading.Tasks;

    using BrariVan.Common;
    using BrariVan.Common.Extensions;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Metadata;

    internal sealed class CallbackContextLoggingScope : BaseLoggingScope, ILoggingScope<Task<IPrerequisiteCallbackContext>>
    {
        public CallbackContextLoggingScope(PrerequisiteMetadata metadata, IExecutionLogger logger, ILoggingScopeIdController loggingScopeIdController)
            : base(logger, loggingScopeIdController)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            // CurrentScopeId is read at construction, before this scope's own BeginScope has been
            // called.
            logger.StartCallbackContextProcessing(EvaluationId, loggingScopeIdController.CurrentScopeId, metadata);
        }

        public void Complete(Task<IPrerequisiteCallbackContext> result)
        {
            Guard.ArgumentIsNotNull(result, "result");

            // Returns without waiting; logging happens later on Logger.Scheduler.
            result.ContinueSynchronouslyWith(OnCompleteCallbackContextProcessing, Logger.Scheduler);
        }

        private void OnCompleteCallbackContextProcessing(Task<IPrerequisiteCallbackContext> task)
        {
            // If this runs for a faulted or cancelled task, Result throws an AggregateException.
            Logger.CompleteCallbackContextProcessing(EvaluationId, task.Result);
        }
    }
}
