/*
 * Provides the lookup keys for the tab control and tab item styles as ComponentResourceKeys tied
 * to CommonTabControls, built once at type initialization and compared by both type and id.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonTabControls
    {
        #region DefaultTabControlStyle

        /// <summary>
        /// These keys are distinct from those in CommonTabs even where the names look alike,
        /// because the type is part of each key.
        /// </summary>
        public static readonly ResourceKey DefaultTabControlStyleKey
            = new ComponentResourceKey(typeof(CommonTabControls), "DefaultTabControlStyle");
        #endregion

        #region DefaultTabItemStyle

        public static readonly ResourceKey DefaultTabItemStyleKey
            = new ComponentResourceKey(typeof(CommonTabControls), "DefaultTabItemStyle");

        #endregion

        #region TabViewControlStyle

        /// <summary>
        /// TabViewControlStyle and its Plain, Secondary and SecondaryPlain variants are four
        /// distinct ids with no fallback among them, so each needs its own definition.
        /// </summary>
        public static readonly ResourceKey TabViewControlStyleKey
            = new ComponentResourceKey(typeof(CommonTabControls), "TabViewControlStyle");

        #endregion

        #region TabViewControlPlainStyle

        public static readonly ResourceKey TabViewControlPlainStyleKey
            = new ComponentResourceKey(typeof(CommonTabControls), "TabViewControlPlainStyle");

        #endregion

        #region TabViewControlSecondaryStyle

        public static readonly ResourceKey TabViewControlSecondaryStyleKey
            = new ComponentResourceKey(typeof(CommonTabControls), "TabViewControlSecondaryStyle");

        #endregion

        #region TabViewControlSecondaryPlainStyle

        public static readonly ResourceKey TabViewControlSecondaryPlainStyleKey
            = new ComponentResourceKey(typeof(CommonTabControls), "TabViewControlSecondaryPlainStyle");

        #endregion
    }
}
