/*
 * Processes a raw byte request asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Host.MultiMachine
{
    public interface IMultiMachineRequestProcessor
    {
        Task ProcessRequest(byte[] bytes);
    }
}
