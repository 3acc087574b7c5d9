/*
 * Keys for checkmark and checkbox styles, each a ComponentResourceKey pairing
 * typeof(CommonCheckBoxes) with an id, so a theme entry declared with that type and id is what
 * each field resolves to.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Common themes for the Checkmarks and CheckBoxes
    /// </summary>
    public static class CommonCheckBoxes {
        #region CheckMark Styles
        /// <summary>
        /// Style for CheckMarks
        /// </summary>
        public static readonly ResourceKey DefaultCheckMarkStyleKey = new ComponentResourceKey (
            typeof (CommonCheckBoxes),
            "DefaultCheckMarkStyle");
        #endregion CheckMark Styles


        #region CheckBox Styles
        /// <summary>
        /// Style for CheckBoxes
        /// </summary>
        public static readonly ResourceKey DefaultCheckBoxStyleKey = new ComponentResourceKey (
            typeof (CommonCheckBoxes),
            "DefaultCheckBoxStyle");
        #endregion CheckBox Styles


        #region Other
        /// <summary>
        /// Independent of DefaultCheckMarkStyleKey: lookups through this field reach only the entry
        /// with id NullCheckMarkStyle.
        /// </summary>
        public static readonly ResourceKey NullCheckMarkStyleKey = new ComponentResourceKey (
            typeof (CommonCheckBoxes),
            "NullCheckMarkStyle");
        #endregion Other

    }
}
