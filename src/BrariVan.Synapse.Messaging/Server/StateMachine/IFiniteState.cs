/*
 * Runs one state asynchronously against the machine context and yields the Transition to take.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.StateMachine
{
    internal interface IFiniteState
    {
        Task<Transition> ExecuteAsync(IMachineContext machineContext);
    }
}
