using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp
{
    /// <summary>
    /// A toolbar app that opens one entry point inside a bundle app, identified by the bundle key
    /// and the entry point key.
    /// </summary>
    public interface IDesktopShellApp : IToolbarApp
    {     
        /// <summary>
        /// Gets the application that contains the entry point to open
        /// </summary>
        /// <value>
        /// The bundle application key.
        /// </value>
        string BundleAppKey { get; }
        /// <summary>
        /// Gets the entry point key.
        /// </summary>
        /// <value>
        /// The entry point key.
        /// </value>
        string EntryPointKey { get; }
    }
}
