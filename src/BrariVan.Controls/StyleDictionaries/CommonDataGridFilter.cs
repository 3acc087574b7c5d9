/*
 * Holds resource keys for the data grid filter's styles and popup content. Three of its four ids
 * repeat ids in CommonFilterControl, but the different owning type keeps these keys distinct.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonDataGridFilter
    {
        public static readonly ResourceKey ReadonlyTextBoxStyleKey = new ComponentResourceKey(typeof(CommonDataGridFilter), "ReadonlyTextBoxStyle");
        public static readonly ResourceKey FilterHeaderStyleKey = new ComponentResourceKey(typeof(CommonDataGridFilter), "FilterHeaderStyle");
        public static readonly ResourceKey DefaultFilterStyleKey = new ComponentResourceKey(typeof(CommonDataGridFilter), "DefaultFilterStyle");
        public static readonly ResourceKey PopupContentWithDropShadowKey = new ComponentResourceKey(typeof(CommonDataGridFilter), "PopupContentWithDropShadow");
    }
}
