/*
 * Keys for chrome styles; each field pairs a type with an id in a ComponentResourceKey, and a
 * resource entry matches only when both halves agree.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonChromeStyles {
        /// <summary>
        /// This key uses typeof(CommonButtons) as its type, not CommonChromeStyles, so its entry
        /// must be declared with CommonButtons and id TransparentChromeStyle; an entry declared
        /// with CommonChromeStyles and the same id would not be found through this field.
        /// </summary>
        public static readonly ResourceKey TransparentChromeStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "TransparentChromeStyle");

        public static readonly ResourceKey OverlayChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "OverlayChromeStyle");

        public static readonly ResourceKey OverlayAccentChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "OverlayAccentChromeStyle");

        /// <summary>
        /// HighlightChromeStyleKey and HighlightStrongChromeStyleKey are independent keys; neither
        /// is derived from the other.
        /// </summary>
        public static readonly ResourceKey HighlightChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "HighlightChromeStyle");

        public static readonly ResourceKey HighlightStrongChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "HighlightStrongChromeStyle");

        /// <summary>
        /// The primary and secondary panel header chrome keys have separate ids and so reach
        /// separate entries.
        /// </summary>
        public static readonly ResourceKey PanelHeaderChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "PanelHeaderChromeStyle");

        public static readonly ResourceKey PanelHeaderSecondaryChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "PanelHeaderSecondaryChromeStyle");

        public static readonly ResourceKey ToolbarChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "ToolbarChromeStyle");

        public static readonly ResourceKey WindowChromeStyleKey = new ComponentResourceKey (
            typeof (CommonChromeStyles),
            "WindowChromeStyle");


    }
}
