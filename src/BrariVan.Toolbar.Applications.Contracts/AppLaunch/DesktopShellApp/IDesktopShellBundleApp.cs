using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp
{
    /// <summary>
    /// A .NET app whose Metadata lists the apps and entry points it hosts; desktop shell apps refer
    /// to it through BundleAppKey.
    /// </summary>
    public interface IDesktopShellBundleApp : IDotNetApp
    {
        /// <summary>
        /// Gets the metadata that contains apps and entry points..
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        string Metadata { get; }
    }
}
