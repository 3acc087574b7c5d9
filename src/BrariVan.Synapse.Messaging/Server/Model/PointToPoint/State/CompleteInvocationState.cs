/*
 * Handles the message that comes back for a point-to-point invocation and picks the next
 * transition. It returns error when the context or origin check fails or a fault is reported. It
 * returns a retry of application start when the default target disconnected and
 * ApplicationStartCount is still zero. Otherwise it returns success once the response is checked
 * and wrapped for the source connection.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.Serialization;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.PointToPoint.State
{
    internal class CompleteInvocationState : IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<CompleteInvocationState>();
        private readonly IConsistencyModel _consistencyModel;
        private readonly Transition _success;
        private readonly Transition _error;
        private readonly Transition _retryApplicationStart;

        public CompleteInvocationState(IConsistencyModel consistencyModel,
            Transition success,
            Transition error,
            Transition retryApplicationStart)
        {
            _consistencyModel = consistencyModel;
            _success = success;
            _error = error;
            _retryApplicationStart = retryApplicationStart;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString() => "[Complete invocation state]";

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            try
            {
                var originatingRequest = context.Request;
                // The incoming message must come from the invocation's target connection; anything
                // else ends in the error transition.
                if (!originatingRequest.CheckOrigin(context.Target, Logger))
                {
                    return _error;
                }

                // The retry needs all of these: a TargetDisconnected fault, a non-null target
                // reference marked IsDefault, and an ApplicationStartCount of zero. A context
                // whose count is above zero falls through to the fault check below.
                if (context.Request.Model is IFaultMessage fault 
                    && fault.Type == FaultType.TargetDisconnected
                    && context.TargetReference != null
                    && context.TargetReference.IsDefault
                    && context.ApplicationStartCount == 0) {
                    Logger.WarnFormat(
                        "Action host disconnected while sending request {0}. Trying to restart it and send message again...",
                        context.Id);
                    // Stops the first timeout watch, restores the original request saved by
                    // InvocationRequestState and clears the stale response before the application
                    // start is repeated.
                    context.TimeoutSubscription?.Dispose();
                    context.Request = context.InitialRequest;
                    context.Response = null;
                    return _retryApplicationStart;
                }

                // When CheckFault reports a fault, including a disconnect that missed the retry
                // conditions above, the error transition is taken.
                if (context.CheckFault(Logger, true))
                {
                    return _error;
                }

                var response = originatingRequest.ToModel<IActionInvocationResponse>();

                Logger.DebugFormat("Processing action invocation response, request id={0}", response.Id);

                // Stops the timeout watch that InvocationHostRequestState started when it
                // forwarded the request.
                context.TimeoutSubscription.Dispose();
                var connection = context.Source;
                var applicationInstance = connection.ApplicationInstance;
                var serializationInfo = connection.Settings.SerializationInfo;
                // Validates the response's output message data against the source application and
                // the source connection's serialization info. Any exception thrown here is turned
                // into an error response by the catch below.
                _consistencyModel.CheckMessage(
                                applicationInstance.Application,
                                response.OutputMessage,
                                serializationInfo,
                                response.MessageData);
                // The response is addressed to the source connection, the one that started the
                // invocation.
                context.Response = new Response(connection, response);
                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.ErrorFormat("Failed to complete action invocation request {0}", exception, context.Id);
                // The error path still leaves a response for the source connection in the context,
                // built from the exception under context.Id.
                context.Response = exception.HandleException(context.Id, context.Source);
                return _error;

            }
        }
    }
}
