/*
 * Part of CommonContentControls holding a single key, built and matched like the keys in the other
 * parts.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries {
    public static partial class CommonContentControls
    {
        #region Export excel button content style
        public static readonly ResourceKey ExportButtonContentStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "ExportButtonContentStyle");
        #endregion Export Button Styles
    }
}
