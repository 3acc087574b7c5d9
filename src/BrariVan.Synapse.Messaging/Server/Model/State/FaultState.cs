/*
 * Terminal singleton state for a faulted execution. When the context is an invocation context,
 * running this state disposes that context; it then always throws ServerModelException.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Messaging.Server.Exception;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    internal class FaultState : IFiniteState
    {
        public static readonly FaultState Instance = new FaultState();

        private FaultState()
        {
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            IInvocationMachineContext context;
            var logger = LogManager.GetLogger<FaultState>();
            // ToInvocationContext only logs a context of another type, and the throw below happens
            // in either case.
            if (machineContext.ToInvocationContext(logger, out context))
            {
                context.Dispose();
            }
            throw new ServerModelException("Cannot proceed, the execution has been faulted.");
        }

        public override string ToString()
        {
            return "[Fault state]";
        }
    }
}
