/*
 * State that takes the target's answer to a streaming subscription and passes it on to the source.
 * Besides the success, error and errorResponse transitions, it holds a retry transition. That
 * transition is taken when the target disconnected, the target reference is a default instance and
 * no application start has been counted; the state then restores the initial request. Other faults
 * go back to the source with the error transition.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    internal class StreamingSubscriptionResponseState : IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<StreamingSubscriptionResponseState>();
        private readonly Transition _success;
        private readonly Transition _error;
        private readonly Transition _errorResponse;
        private readonly Transition _retryApplicationStart;

        public StreamingSubscriptionResponseState(Transition success, Transition error, Transition errorResponse, Transition retryApplicationStart)
        {
            _success = success;
            _error = error;
            _errorResponse = errorResponse;
            _retryApplicationStart = retryApplicationStart;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString()
        {
            return "[Streaming subscription response state]";
        }

        private Transition Process(IMachineContext machineContext)
        {
            IInvocationMachineContext context;
            if (!machineContext.ToInvocationContext(Logger, out context))
            {
                return _error;
            }

            try
            {
                var request = context.Request;

                // Unlike the ready state, here the sender must be the target, not the source.
                if (!request.CheckOrigin(context.Target, Logger))
                {
                    return context.FaultBrokenFlow(Logger, _errorResponse);
                }

                var fault = context.Request.Model as IFaultMessage;
                // A retry needs all of these: a TargetDisconnected fault, a non-null default
                // TargetReference, and ApplicationStartCount still 0. With a count of 1, the same
                // fault falls through to CheckFault and goes back to the source.
                if (fault != null && fault.Type == FaultType.TargetDisconnected && context.TargetReference != null && context.TargetReference.IsDefault && context.ApplicationStartCount == 0)
                {
                    Logger.WarnFormat("Action host disconnected while sending request {0}. Trying to restart it and send message again...", context.Id);
                    // Clearing Response keeps the RequestStateMachine loop from ending on a
                    // response, so the replayed initial request reaches the retry state.
                    context.Request = context.InitialRequest;
                    context.Response = null;
                    return _retryApplicationStart;
                }

                // Any other fault goes back to the source with the error transition.
                if (context.CheckFault(Logger, true))
                {
                    return _error;
                }

                var model = request.ToModel<IStreamingSubscriptionResponse>();

                Logger.DebugFormat("Processing StreamingSubscriptionResponse, request id={0}", model.Id);
                context.Response = new Request.Response(context.Source, model);

                return _success;
            }
            catch (System.Exception exception)
            {
                // Exceptions, including a Target or TargetReference key that was never set, become
                // an InternalError fault sent to the source.
                Logger.Error("Failed to proceed. Switching to the fault state", exception);
                context.Response = exception.HandleException(context.Id, context.Source, Request.FaultType.InternalError);
                return _errorResponse;
            }
        }
    }
}
