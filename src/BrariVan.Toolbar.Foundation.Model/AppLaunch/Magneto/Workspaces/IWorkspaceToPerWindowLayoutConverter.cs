using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Turns a Magneto workspace into per-window layout items.
    /// </summary>
    public interface IWorkspaceToPerWindowLayoutConverter
    {
        /// <summary>
        /// Converts a workspace from Magneto to per-window layout items that the persona stores in the storage.
        /// </summary>
        /// <param name="workspaceDto">Layout of a current app from the Magneto remote layout format.</param>
        /// <param name="areaToAppKeyMapping">Mapping area ids to a related app keys.</param>
        /// <param name="areaToInnerLayoutMap">Mapping area ids to an inner window layout for Magneto bundles.</param>
        /// <returns>Layouts of windows.</returns>
        IEnumerable<WindowLayoutItem> Convert(
                WorkspaceDto workspaceDto,
                KeyValuePair<string, string>[] areaToAppKeyMapping,
                KeyValuePair<string, string>[] areaToInnerLayoutMap);
    }
}
