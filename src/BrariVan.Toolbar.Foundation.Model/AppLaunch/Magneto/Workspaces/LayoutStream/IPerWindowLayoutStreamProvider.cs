using System;
using BrariVan.Toolbar.Foundation.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    /// <summary>
    /// Enables subscription to the per-window layout changes
    /// </summary>
    public interface IPerWindowLayoutStreamProvider
    {
        /// <summary>
        /// Stream of per-window layout changes.
        /// </summary>
        IObservable<PerWindowLayoutStreamUnit> PerWindowLayoutStream { get; }
    }
}
