/*
 * Packaged-app contract that adds one string, the Electron runtime alias, and gets its own
 * ILaunchableVisitor overload.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron
{
    public interface IElectronApp : IPackagedApp
    {
        string ElectronRuntimeAlias { get; }
    }
} 
