/*
 * First step of a point-to-point invocation. It reads the IActionInvocationRequest from the
 * context and resolves the target action's metadata through the consistency model. It then records
 * the Id, timeout, target and a copy of the request in the context, and branches. A target whose
 * service is a BackendService is answered at once with an output message written from an empty
 * data container, and takes the completeBackendInvocation transition. Every other target takes the
 * success transition.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Serialization.Container;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.PointToPoint.State
{
    internal class InvocationRequestState : IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<InvocationRequestState>();
        private readonly IMetadataModel _metadataModel;
        private readonly IConsistencyModel _consistencyModel;
        private readonly IMessagingServerSettings _settings;
        private readonly Transition _success;
        private readonly Transition _completeBackendInvocation;
        private readonly Transition _error;

        public InvocationRequestState(IConsistencyModel consistencyModel,
            IMetadataModel metadataModel,
            IMessagingServerSettings settings,
            Transition success,
            Transition error,
            Transition completeBackendInvocation)
        {
            _consistencyModel = consistencyModel;
            _metadataModel = metadataModel;
            _settings = settings;
            _success = success;
            _error = error;
            _completeBackendInvocation = completeBackendInvocation;
        }

        public override string ToString() => "[Invocation request state]";

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            try
            {
                var context2Process = context.Request;
                var actionInvocationRequest = context2Process.ToModel<IActionInvocationRequest>();
                Logger.DebugFormat("Context {0} started execution.", actionInvocationRequest.Id);
                // The context takes the request's Id, so the log lines and error responses below
                // use it.
                context.Id = actionInvocationRequest.Id;
                var sourceApplication = context.Source.ApplicationInstance.Application;
                // Metadata comes from the consistency model given the source application, the
                // target application and the action. If this lookup throws, the catch turns it
                // into an error response.
                var actionMetadata = _consistencyModel.GetTargetActionMetadata(
                    sourceApplication,
                    actionInvocationRequest.Target.Application,
                    actionInvocationRequest.Action);


                Logger.DebugFormat("Processing invocation request {0}, request id={1}", actionMetadata, actionInvocationRequest.Id);

                // Timeout related
                var actionTimeoutMs = _settings.GetActionTimeoutMs(actionMetadata);
                // The setting is read as milliseconds; e.g. 30000 becomes a 30-second TimeSpan
                // that InvocationHostRequestState later uses for its timeout watch.
                context.Timeout = TimeSpan.FromMilliseconds(actionTimeoutMs);
                // CompleteInvocationState reads TargetReference when deciding whether a disconnect
                // can be retried.
                context.TargetReference = actionInvocationRequest.Target;
                // Kept to resend the request if the target host disconnects
                context.InitialRequest = context.Request;
                var targetReference = context.TargetReference.Application;
                // The branch depends only on the target service's ApplicationType in the current
                // metadata.
                if (_metadataModel.Metadata.GetService(targetReference).ApplicationType ==
                    ApplicationType.BackendService)
                {
                    return ProcessBackendServiceInvocationRequest(targetReference, actionMetadata, context, actionInvocationRequest);
                }

                // Non-backend targets leave Response unset here; the request stays in
                // context.Request for the next state.
                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.ErrorFormat("Failed to complete invocation request {0}", exception, context.Id);
                // The error response is built for the source connection under context.Id, which
                // already holds the request Id if the failure came after it was assigned.
                context.Response = exception.HandleException(context.Id, context.Source);
                return _error;
            }
        }

        /// <summary>
        /// No host is contacted for a backend service. The context's response is filled directly,
        /// and _completeBackendInvocation is returned instead of _success.
        /// </summary>
        private Transition ProcessBackendServiceInvocationRequest(
            IApplicationReference targetApplication, IAction actionMetadata,
            IInvocationMachineContext context, IActionInvocationRequest request)
        {
            context.Response = CreateResponseForEmptyFieldMessage(context, request, targetApplication, actionMetadata);
            Logger.Debug("Successfully processed invocation to backend service. Switching to complete state.");
            return _completeBackendInvocation;
        }

        private Response CreateResponseForEmptyFieldMessage(IInvocationMachineContext context, 
            IActionInvocationRequest request, IApplicationReference targetApplication, IAction actionMetadata)
        {
            // The writer serializes the action's output message definition from a freshly created
            // data container with nothing added to it.
            var messageWriter = MessageSerializationFactory.CreateMessageWriter();
            var dataContainer = MessageSerializationFactory.CreateDataContainer();
            byte[] emptyMessage;
            using (var emptyMessageStream = new System.IO.MemoryStream())
            {
                // GenericBinary is used regardless of the source connection's serialization
                // settings.
                messageWriter.Write(
                    targetApplication, 
                    _metadataModel.Metadata.GetMessage(actionMetadata.OutputMessage, targetApplication),
                    Serialization.SerializationInfo.GenericBinary,
                    emptyMessageStream,
                    _metadataModel.Metadata,
                    dataContainer);
                // ToArray copies the buffer before the stream is disposed.
                emptyMessage = emptyMessageStream.ToArray();
            }

            // The response takes the request Id and the action's output message reference, and is
            // addressed to the source connection.
            var faultInvocationResponse = new ActionInvocationResponse(request.Id, actionMetadata.OutputMessage,
                emptyMessage);
            return new Response(context.Source, faultInvocationResponse);
        }
    }
}
