/*
 * Answers a streaming flow that has broken down by building a fault message for the target
 * connection. It returns the error transition in every case, whether or not the machine context
 * converts to an invocation context.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    /// <summary>
    /// Represents state that handles only error messages
    /// </summary>
    internal class SendFaultTargetState: IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<SendFaultTargetState>();
        
        private readonly Transition _error;
       
        public SendFaultTargetState(
            Transition error)
        {
            _error = error;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            // Process runs synchronously, and its transition is handed back through
            // TaskHelper.FromResult.
            return TaskHelper.FromResult(Process(machineContext));
        }

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            // The fault is tagged with the context id and addressed to context.Target only, so
            // this state builds no response for the source.
            var fault = new FaultMessage(context.Id, "Streaming flow failed, terminated by Synapse");

            context.Response = new Request.Response(context.Target, fault);

            return _error;
        }
    }
}
