/*
 * Marker contract: a .NET app adds nothing to IPackagedApp, and exists so visitors such as
 * ILaunchableVisitor can dispatch on it.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet
{
    public interface IDotNetApp: IPackagedApp
    {
    }
}
