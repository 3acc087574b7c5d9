/*
 * Logging scope for one prerequisite-provider evaluation. Construction logs the start together
 * with the provider metadata, and completion logs either the provider object or an error. For an
 * asynchronous callback context, the outcome is inspected later on the background scheduler and
 * turned into an error entry when the context faulted or was denied.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core.Logging
{
    internal sealed class PrerequisiteProviderLoggingScope
        : BaseLoggingScope, IPrerequisiteProviderLoggingScope, ILoggingScope<Exception>, ILoggingScope<object>,
            ILoggingScope<Task<IPrerequisiteCallbackContext>>
    {
        private readonly PrerequisiteProviderMetadata _metadata;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public PrerequisiteProviderLoggingScope(PrerequisiteProviderMetadata metadata,
            IExecutionLogger logger, ILoggingScopeIdController loggingScopeIdController, TaskScheduler backgroundTaskScheduler)
            : base(logger, loggingScopeIdController)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            _metadata = metadata;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            logger.StartProviderProcessing(EvaluationId, metadata);
        }

        public void Complete(Exception error)
        {
            Guard.ArgumentIsNotNull(error, "error");

            Logger.CompleteProviderProcessing(EvaluationId, error);
        }

        public void Complete(object provider)
        {
            Logger.CompleteProviderProcessing(EvaluationId, provider);
        }

        public void Complete(Task<IPrerequisiteCallbackContext> callbackContextTask)
        {
            // The continuation runs on the background scheduler given at construction, not on the
            // logger's scheduler.
            callbackContextTask.ContinueSynchronouslyWith(
                contextTask => { OnCallbackContextCompleted(contextTask.Result); }, _backgroundTaskScheduler);
        }

        private void OnCallbackContextCompleted(IPrerequisiteCallbackContext callbackContext)
        {
            // A context that succeeded writes nothing further here.
            if (callbackContext.IsSucceeded)
            {
                return;
            }

            if (callbackContext.IsFaulted)
            {
                // The failure reason is fetched asynchronously and wrapped, together with the
                // provider description, in a PrerequisiteProviderException before it is logged.
                callbackContext.GetFailureReasonAsync()
                    .ContinueSynchronouslyWith(t => Complete(new PrerequisiteProviderException(_metadata.GetDescription(), t.Result)), _backgroundTaskScheduler);
            }
            
            // This check is independent of the faulted one, so a context that is both faulted and
            // not permitted reaches both Complete calls.
            if (!callbackContext.IsPermitted)
            {
                Complete(new PermissionDeniedException(_metadata.GetDescription()));
            }
        }
    }
}
