using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer
{
    /// <summary>
    /// Creates layout comparers. When the mode is null, each comparer falls back to its own default
    /// mode.
    /// </summary>
    public interface ILayoutComparerFactory
    {
        /// <summary>
        /// Creates comparer for sets of windows layouts
        /// </summary>
        /// <param name="mode">Mode of comparing</param>
        /// <returns>Comparer for sets</returns>
        IEqualityComparer<IEnumerable<WindowLayoutItem>> CreateWindowsSetComparer(
            CompareLayoutMode? mode = null);

        /// <summary>
        /// Creates comparer for window layout DTOs
        /// </summary>
        /// <param name="mode">Mode of comparing</param>
        /// <returns>Comparer for window layout DTOs</returns>
        IEmptyAndEqualityComparer<WindowDto> CreateWindowDtoComparer(
            CompareLayoutMode? mode = null);

        /// <summary>
        /// Creates comparer for window layout items
        /// </summary>
        /// <param name="mode">Mode of comparing</param>
        /// <returns>Comparer for window layout items</returns>
        IEmptyAndEqualityComparer<WindowLayoutItem> CreateWindowLayoutItemComparer(
            CompareLayoutMode? mode = null);
    }
}
