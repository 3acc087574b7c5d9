using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Restores windows metadata info like <see cref="IRunningApplication"/>'s
    /// </summary>
    public interface IAppsMetadataRestorer
    {
        /// <summary>
        /// Does the preparatory work for <see cref="WorkspaceManager.RestoreWorkspace(long)"/> asynchronously.
        /// </summary>
        /// <param name="windowLayoutItems">List of items from which the workspace is going to be restored</param>
        Task PrepareToRestoration(
                ICollection<WindowLayoutItem> windowLayoutItems,
                TimeSpan? timeout = null);

    }
}
