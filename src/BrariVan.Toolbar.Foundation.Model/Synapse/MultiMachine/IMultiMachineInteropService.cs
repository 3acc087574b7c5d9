/*
 * Contract with a synchronous Initialize and the same bool-returning send signature as the
 * internal interop channel.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    public interface IMultiMachineInteropService
    {
        void Initialize();
        Task<bool> TrySendMessage(string currentBrokerId, string remoteBrokerId, byte[] bytes);
    }
}
