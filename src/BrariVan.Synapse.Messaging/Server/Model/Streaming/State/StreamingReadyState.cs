/*
 * State that accepts a streaming-ready message from the invocation's source and forwards it to the
 * target. It first disposes the timeout subscription, then checks the sender and whether the
 * message is a fault. It returns one of three transitions supplied at construction: success after
 * forwarding, error when the context is of the wrong type or a fault is passed to the target, and
 * errorResponse when a fault is returned to the source.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    internal class StreamingReadyState : IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<StreamingReadyState>();
        private readonly Transition _success;
        private readonly Transition _error;
        private readonly Transition _errorResponse;

        public StreamingReadyState(Transition success, Transition error, Transition errorResponse)
        {
            _success = success;
            _error = error;
            _errorResponse = errorResponse;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            // Runs synchronously and wraps the transition in a completed task.
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString()
        {
            return "[Streaming ready state]";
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
                // Disposed before any check, so the timeout is released even when the message is
                // rejected. If no subscription was stored, the getter throws and the catch replies
                // with a fault.
                context.TimeoutSubscription.Dispose();
                var request = context.Request;

                if (!request.CheckOrigin(context.Source, Logger))
                {
                    return context.FaultBrokenFlow(Logger, _errorResponse);
                }

                // A fault from the source is forwarded to the target and takes the error
                // transition.
                if (context.CheckFault(Logger, false))
                {
                    return _error;
                }

                var target = context.Target;
                var model = request.ToModel<IStreamingReadyResponse>();

                Logger.DebugFormat("Processing request id={0}", model.Id);
                context.Response = new Request.Response(target, model);

                return _success;
            }
            catch (System.Exception exception)
            {
                Logger.Error("Failed to proceed. Switching to the fault state", exception);
                // Any exception becomes an InternalError fault response addressed to the source.
                context.Response = exception.HandleException(context.Id, context.Source, Request.FaultType.InternalError);
                return _errorResponse;
            }
        }
    }
}
