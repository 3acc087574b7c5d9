/*
 * Passes a desktop shell entry point launch to the shell's launch service.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;

namespace BrariVan.Toolbar.Foundation.UI.AppLaunch.DesktopShell
{
    /// <summary>
    /// Hands the launch of a desktop shell entry point to the shell's launch service.
    /// </summary>
    internal sealed class DesktopShellAppLauncher : IDesktopShellAppLauncher
    {
        private readonly IDesktopShellLaunchService _desktopShellLaunchService;

        public DesktopShellAppLauncher(IDesktopShellLaunchService desktopShellLaunchService)
        {
            _desktopShellLaunchService = desktopShellLaunchService;
        }

        public Task<IDesktopShellAppLaunchState> StartLaunch(IDesktopShellAppLaunchMessage desktopShellAppLaunchMessage)
        {
            // Returns the service's task unchanged, so its result and any fault reach the caller
            // directly.
            return _desktopShellLaunchService.BeginLaunchEntryPoint(desktopShellAppLaunchMessage);
        }
    }
}
