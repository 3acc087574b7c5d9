using System;
using BrariVan.Toolbar.Foundation.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    /// <summary>
    /// Enables subscription to the desktop layout changes
    /// </summary>
    internal interface ILegacyLayoutStreamProvider
    {
        /// <summary>
        /// Stream of desktop layout changes in the legacy format.
        /// </summary>
        IObservable<DesktopLayoutStreamUnit> DesktopLayoutStream { get; }
    }
}
