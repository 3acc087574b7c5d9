using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer
{
    /// <summary>
    /// Flags can be combined to choose which aspects of two layouts are compared.
    /// </summary>
    [Flags]
    public enum CompareLayoutMode
    {
        /// <summary>
        /// Compares none of the optional aspects.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates should UiKeys be also compared
        /// </summary>
        CompareUiKeys = 1,

        /// <summary>
        /// Indicates should active windows status be also compared
        /// </summary>
        CompareActiveStatus = 2,

        /// <summary>
        /// Indicates should area to appKey mapping be also compared
        /// </summary>
        CompareAreaToAppKeyMapping = 4,

        /// <summary>
        /// Indicates should area to inner layout mapping be also compared
        /// </summary>
        CompareAreaToInnerLayoutMapping = 8,

        /// <summary>
        /// Indicates should empty value be considered quals to null.
        /// Empty string will be counted as equal to null value
        /// </summary>
        ConsiderEmptyEqualToNull = 16,

        /// <summary>
        /// Indicates that window's size should be compared
        /// </summary>
        CompareSize = 32,

        /// <summary>
        /// Indicates that window's location should be compared
        /// </summary>
        CompareLocation = 64,

        /// <summary>
        /// Indicates that tabs should be compared
        /// </summary>
        CompareTabs = 128,

        /// <summary>
        /// Indicates should area to contextIds mapping be also compared
        /// Does not impact window layout items comparation!
        /// </summary>
        CompareAreaToContextIdsMapping = 256,

        /// <summary>
        /// Indicates should area to tags mapping be also compared
        /// Does not impact window layout items comparation!
        /// </summary>
        CompareAreaToTagsMapping = 512,

        /// <summary>
        /// Sets every bit up to 0xFFFFFF, which covers all defined flags (the highest is 512) and
        /// any added later below that limit.
        /// </summary>
        All = 0xFFFFFF,
    }
}
