using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Translates inner layouts between the local form and the Magneto remote form.
    /// </summary>
    public interface IInnerLayoutExtractor
    {
        /// <summary>
        /// Extracts an inner layout for the inner layout of a window.
        /// </summary>
        /// <param name="collectedWindowLayout">Remote window layout info from magneto. Contains inner layouts if any.</param>
        /// <param name="lastKnownWindowState">Window layouts that comes from a persona and contains the latests window state.</param>
        /// <returns>Inner layouts of a window.</returns>
        /// <exception cref="ArgumentNullException">
        /// Exception is thrown if
        /// - <paramref name="collectedWindowLayout"/> is null or
        /// </exception>
        IDictionary<string, string> ExtractWindowLayout(WindowLayoutData collectedWindowLayout,
            WindowLayoutItem lastKnownWindowState);
        /// <summary>
        /// Covnverts the internal inner layout to remote layout.
        /// </summary>
        /// <remarks>
        /// Exception should be thrown while conversion is not possible to support the original contract.
        /// For example, when an application key (area id) cannot be resolved, it should be thrown an exception.
        /// Previously, an exception was thrown only after resolution of default inner layout for bundle root.
        /// </remarks>
        string ConvertToRemoteLayout(string areaId, string innerLayout, IDictionary<string, string> areaToAppKeyMapping);
    }
}
