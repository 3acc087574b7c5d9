/*
 * Creates a launch state for an entry-point instance. The launch message is optional and defaults
 * to null, and that default is compiled into each call site, so callers may leave it out. The
 * interface is internal to its assembly.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellAppLaunchStateFactory
    {
        IDesktopShellAppLaunchState Create(
            DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance,
            IDesktopShellAppLaunchMessage launchMessage = null);
    }
}
