/*
 * Gives three split button styles their lookup keys, each a ComponentResourceKey pairing
 * CommonSplitButtons with an id string, so their resources must be defined under those exact
 * pairs.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonSplitButtons
    {
        #region DefaultSplitButtonStyle

        /// <summary>
        /// No other key falls back to this default when its own definition is missing.
        /// </summary>
        public static readonly ResourceKey DefaultSplitButtonStyleKey
            = new ComponentResourceKey(typeof(CommonSplitButtons), "DefaultSplitButtonStyle");

        #endregion
        #region LightweightSplitButtonStyle

        public static readonly ResourceKey LightweightSplitButtonStyleKey
            = new ComponentResourceKey(typeof(CommonSplitButtons), "LightweightSplitButtonStyle");

        #endregion
        #region EmbeddedSplitButtonStyle

        public static readonly ResourceKey EmbeddedSplitButtonStyleKey
            = new ComponentResourceKey(typeof(CommonSplitButtons), "EmbeddedSplitButtonStyle");

        #endregion
    }
}
