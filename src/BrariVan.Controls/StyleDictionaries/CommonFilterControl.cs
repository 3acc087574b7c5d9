/*
 * Holds resource keys for the filter control: header styles, a default filter style, default
 * styles for several filter views and an OK/Cancel panel. Every key is owned by
 * CommonFilterControl, so ids that also appear in CommonDataGridFilter resolve to separate
 * entries.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonFilterControl
    {
        public static readonly ResourceKey ReadonlyTextBoxStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "ReadonlyTextBoxStyle");
        public static readonly ResourceKey FilterHeaderStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "FilterHeaderStyle");
        /// <summary>
        /// Kept separate from FilterHeaderStyle, so both header styles can live in one dictionary
        /// and a consumer picks one by key.
        /// </summary>
        public static readonly ResourceKey SlimFilterHeaderStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "SlimFilterHeaderStyle");
        public static readonly ResourceKey DefaultFilterStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "DefaultFilterStyle");

        // UtcTimeRangeFilterView
        public static readonly ResourceKey DefaultUtcTimeRangeFilterViewStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "DefaultUtcTimeRangeFilterViewStyle");
        public static readonly ResourceKey DefaultIntRangeFilterViewStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "DefaultIntRangeFilterViewStyle");
        public static readonly ResourceKey DefaultCheckedListBoxFilterViewStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "DefaultCheckedListBoxFilterViewStyle");
        /// <summary>
        /// The id repeats View, as the field name does, and the XAML entry must use that exact
        /// string.
        /// </summary>
        public static readonly ResourceKey DefaultContainsFilterViewViewStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "DefaultContainsFilterViewViewStyle");
        public static readonly ResourceKey DefaultOkCancelPanelStyleKey = new ComponentResourceKey(typeof(CommonFilterControl), "DefaultOkCancelPanelStyle");        


    }
}
