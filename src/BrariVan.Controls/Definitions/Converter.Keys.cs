namespace BrariVan.Controls.Definitions
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.TextFormatting;

    /// <summary>
    /// Each key pairs this class as owning type with a string id, so a dictionary entry matches
    /// only when its x:Key uses the same type and the same id.
    /// </summary>
    internal static class Converter
    {
        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Converter that turns a width and a height into a rectangle
        /// </summary>
        public static readonly ResourceKey WidthAndHeightToRectConverterKey = new ComponentResourceKey(typeof(Converter), "WidthAndHeightToRectConverter");
    }
}
