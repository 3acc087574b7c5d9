using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle
{
    /// <summary>
    /// A packaged app whose Metadata lists the apps and entry points it bundles.
    /// </summary>
    public interface IMagnetoBundleApp : IPackagedApp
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
