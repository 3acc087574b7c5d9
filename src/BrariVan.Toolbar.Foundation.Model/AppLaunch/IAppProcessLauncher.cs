/*
 * Starts a process in one of two ways: from a launch request, yielding a process description, or
 * from a bare path, yielding a System.Diagnostics.Process.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IAppProcessLauncher
    {
        Task<IProcessDescription> Start(IProcessLaunchRequest launchRequest);
        Task<Process> Start(string path);
    }
}
