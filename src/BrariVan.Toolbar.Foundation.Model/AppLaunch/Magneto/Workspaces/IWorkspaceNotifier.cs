using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Workspaces;
using System;
using System.Windows;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// This consumer produces events when an area is ready to load an app
    /// </summary>
    public interface IWorkspaceNotifier
    {
        /// <summary>
        /// Occurs when the application is ready to be loaded into areas.
        /// </summary>
        event Action<UiKey[]> AreasReady;

        /// <summary>
        /// Occurs when the area is loaded
        /// </summary>
        event Action<UiKey, bool> AreaLoaded;
    }
}
