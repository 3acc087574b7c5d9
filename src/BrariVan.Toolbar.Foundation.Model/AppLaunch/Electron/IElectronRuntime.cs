/*
 * Launches a process from runtime launch parameters and returns it asynchronously as an IProcess.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public interface IElectronRuntime
    {
        Task<IProcess> Launch(ElectronRuntimeLaunchParameters launchParameters);
    }
}
