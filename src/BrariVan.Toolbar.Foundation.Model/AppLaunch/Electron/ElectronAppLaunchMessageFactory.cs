/*
 * Creates a new Electron launch message on each call, and the runner later reads the runtime alias
 * from it.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public sealed class ElectronAppLaunchMessageFactory : IElectronAppLaunchMessageFactory
    {
        public IElectronAppLaunchMessage Create(IElectronApp electronApp, LaunchParameters launchParameters)
        {
            return new ElectronAppLaunchMessage(electronApp, launchParameters);
        }
    }
}
