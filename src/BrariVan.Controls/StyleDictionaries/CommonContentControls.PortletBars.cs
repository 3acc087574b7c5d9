/*
 * Part of CommonContentControls with keys for top and bottom portlet bars and an inner shadow,
 * scoped to the same type as the other parts so their ids share one space.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries {
    public static partial class CommonContentControls
    {

        public static readonly ResourceKey ABPortletTopBarKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "ABPortletTopBar");

        public static readonly ResourceKey ABPortletBottomBarKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "ABPortletBottomBar");

        public static readonly ResourceKey PopupWindowItemsBoxInnerShadowKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PopupWindowItemsBoxInnerShadow");
    }
}
