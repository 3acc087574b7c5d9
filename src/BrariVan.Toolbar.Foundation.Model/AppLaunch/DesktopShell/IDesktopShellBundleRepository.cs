/*
 * Gets or starts running bundle instances and closes them. One GetOrStartInstance overload takes
 * an existing bundle instance DTO and the other takes a launch message. Both return an
 * IRunningApplication and accept progress reporting and a cancellation token, so a long start can
 * be watched and abandoned. CloseAllInstances takes no arguments.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    public interface IDesktopShellBundleRepository
    {
        Task<IRunningApplication> GetOrStartInstance(
            DesktopShellApplicationInstanceDto bundleInstanceDto,
            System.IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken);
        Task<IRunningApplication> GetOrStartInstance(
            IDesktopShellAppLaunchMessage launchMessage,
            System.IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken);
        Task CloseInstance(DesktopShellApplicationInstanceDto bundleInstance);
        Task CloseAllInstances();
    }
}
