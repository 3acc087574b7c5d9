/*
 * Gathers the keys for default text styling: brush, font, size, weight, style and a text box
 * style.
 */
using System.Windows;
using BrariVan.Controls.Definitions;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonDefaultFonts
    {
        /// <summary>
        /// Reuses the key object from Fill instead of creating one, so a lookup through either
        /// field finds the same resource entry.
        /// </summary>
        public static readonly ResourceKey DefaultFontBrushKey = Fill.TextBaseBrushKey;
        /// <summary>
        /// This id keeps the Key suffix, and XAML must repeat it.
        /// </summary>
        public static readonly ResourceKey DefaultTextBoxStyleKey = new ComponentResourceKey(typeof(CommonDefaultFonts), "DefaultTextBoxStyleKey");
        public static readonly ResourceKey DefaultFontSizeKey = new ComponentResourceKey(typeof(CommonDefaultFonts), "DefaultFontSize");
        public static readonly ResourceKey DefaultFontKey = new ComponentResourceKey(typeof(CommonDefaultFonts), "DefaultFont");
        public static readonly ResourceKey DefaultFontWeightKey = new ComponentResourceKey(typeof(CommonDefaultFonts), "DefaultFontWeight");
        public static readonly ResourceKey DefaultFontStyleKey = new ComponentResourceKey(typeof(CommonDefaultFonts), "DefaultFontStyle");
    }
}
