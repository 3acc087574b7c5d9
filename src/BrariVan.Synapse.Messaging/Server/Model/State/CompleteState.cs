/*
 * Terminal singleton state for a finished execution. Executing it always throws
 * ServerModelException, so the machine cannot run any further once it is here.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Messaging.Server.Exception;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    internal class CompleteState : IFiniteState
    {
        public static readonly CompleteState Instance = new CompleteState();
        /// <summary>
        /// The private constructor keeps Instance the only instance.
        /// </summary>
        private CompleteState()
        {
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            throw new ServerModelException("Cannot proceed, the execution has been completed.");
        }

        public override string ToString()
        {
            return "[Complete state]";
        }
    }
}
