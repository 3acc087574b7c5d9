/*
 * Runs a host process and returns it as an IProcess when the task completes; the interface is
 * internal to its assembly.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IMultiProcessHostProcessLauncher
    {
        Task<IProcess> Run();
    }
}
