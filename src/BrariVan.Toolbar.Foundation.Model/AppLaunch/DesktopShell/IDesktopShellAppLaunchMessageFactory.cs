/*
 * Turns a desktop-shell app plus launch parameters into a launch message. The interface is
 * internal, so it is not visible outside its assembly.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellAppLaunchMessageFactory
    {
        IDesktopShellAppLaunchMessage Create(IDesktopShellApp app, LaunchParameters launchParameters);
    }
}
