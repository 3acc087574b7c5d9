/*
 * Holds the lookup keys for the tab button, header and strip styles, each a ComponentResourceKey
 * pairing CommonTabs with a fixed id.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonTabs
    {
        #region TabButtonStyle

        /// <summary>
        /// Keys are matched by type and id, so a definition must name CommonTabs as its type.
        /// </summary>
        public static readonly ResourceKey TabButtonStyleKey
            = new ComponentResourceKey(typeof(CommonTabs), "TabButtonStyle");

        #endregion

        #region TabViewHeaderStyle

        public static readonly ResourceKey TabViewHeaderStyleKey
            = new ComponentResourceKey(typeof(CommonTabs), "TabViewHeaderStyle");

        #endregion

        #region TabViewStripStyle

        public static readonly ResourceKey TabViewStripStyleKey
            = new ComponentResourceKey(typeof(CommonTabs), "TabViewStripStyle");

        #endregion
    }
}
