/*
 * Builds an Electron launch message from an Electron app and launch parameters and returns it
 * synchronously, without awaiting anything.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public interface IElectronAppLaunchMessageFactory
    {
        IElectronAppLaunchMessage Create(IElectronApp electronApp, LaunchParameters launchParameters);
    }
}
