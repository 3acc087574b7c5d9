/*
 * Contract that asynchronously reports whether multi-machine interop is enabled.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    public interface IMultiMachineInteropPermissionProvider
    {
        Task<bool> IsEnabled();
    }
}
