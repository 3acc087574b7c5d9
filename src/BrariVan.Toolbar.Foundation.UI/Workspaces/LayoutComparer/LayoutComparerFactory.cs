/*
 * Builds the nested equality comparers used to compare window layouts: a tab comparer feeds a
 * window comparer, which feeds a layout-item comparer, which feeds a set comparer over collections
 * of layout items. Every level gets the same mode, so one set of flags decides which fields count
 * at each depth.
 */
using System.Collections.Generic;
using Autofac;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces.LayoutComparer
{
    [ManualRegistration]
    internal class LayoutComparerFactory: ILayoutComparerFactory
    {
        /// <summary>
        /// Used whenever no mode is passed. CompareActiveStatus is not among these flags, so by
        /// default the IsActive values of tabs and windows are ignored.
        /// </summary>
        private const CompareLayoutMode DefaultCompareMode = 
            CompareLayoutMode.CompareUiKeys | 
            CompareLayoutMode.ConsiderEmptyEqualToNull | 
            CompareLayoutMode.CompareSize | 
            CompareLayoutMode.CompareLocation |
            CompareLayoutMode.CompareTabs;

        /// <summary>
        /// An explicit mode replaces the default entirely rather than adding to it; for example,
        /// passing CompareTabs alone turns off the UI-key, size and location checks.
        /// </summary>
        public IEqualityComparer<IEnumerable<WindowLayoutItem>> CreateWindowsSetComparer(CompareLayoutMode?mode = null)
        {
            return new WindowsSetComparer(
                new WindowLayoutItemComparer(
                    new WindowDtoEqualityComparer(
                        new TabDtoEqualityComparer(mode ?? DefaultCompareMode), mode ?? DefaultCompareMode),
                    mode ?? DefaultCompareMode),
                mode ?? DefaultCompareMode);
        }
        public IEmptyAndEqualityComparer<WindowDto> CreateWindowDtoComparer(CompareLayoutMode? mode = null)
        {
            return new WindowDtoEqualityComparer(
                new TabDtoEqualityComparer(
                    mode ?? DefaultCompareMode), mode ?? DefaultCompareMode);
        }
        public IEmptyAndEqualityComparer<WindowLayoutItem> CreateWindowLayoutItemComparer(CompareLayoutMode? mode = null)
        {
            return new WindowLayoutItemComparer(CreateWindowDtoComparer(mode), mode ?? DefaultCompareMode);
        }
    }
}
