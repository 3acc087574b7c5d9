/*
 * Forwards a streaming data-processed acknowledgement to the target connection after stopping the
 * pending timeout watch. A message from a connection other than the source ends the flow through
 * FaultBrokenFlow. A fault already recorded on the context returns the plain error transition. An
 * exception becomes an internal-error response with the error-response transition.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    internal class StreamingDataProcessedState: IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<StreamingDataProcessedState>();

        private readonly Transition _success;

        private readonly Transition _error;

        private readonly Transition _errorResponse;

        public StreamingDataProcessedState(
            Transition success,
            Transition error,
            Transition errorResponse)
        {
            _success = success;
            _error = error;
            _errorResponse = errorResponse;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString()
        {
            return "[Streaming ready state]";
        }

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            try
            {
                // No longer need timeout
                context.TimeoutSubscription.Dispose();
                
                var request = context.Request;

                // Only the source connection may send this acknowledgement; anything else is
                // treated as a broken flow and answered through _errorResponse.
                if (!request.CheckOrigin(context.Source, Logger))
                {
                    return context.FaultBrokenFlow(Logger, _errorResponse);
                }

                // When CheckFault reports true, the flow stops with _error and no response is
                // built here.
                if (context.CheckFault(Logger, false))
                {
                    return _error;
                }

                var target = context.Target;
                var requestModel = request.ToModel<IStreamingDataProcessedResponse>();

                Logger.DebugFormat("Processing StreamingDataProcessedRequest, request id={0}", requestModel.Id);

                // The acknowledgement model is relayed to the target as received.
                context.Response = new Request.Response(target, requestModel);

                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.Error("Failed to proceed. Switching to the fault state", exception);
                context.Response = exception.HandleException(context.Id, context.Source, FaultType.InternalError);

                return _errorResponse;
            }
        }
    }
}
