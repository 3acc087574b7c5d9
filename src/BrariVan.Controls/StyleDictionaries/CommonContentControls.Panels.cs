/*
 * Part of CommonContentControls, a static partial class split across several files, holding keys
 * for headered content, expander, footer, empty-cell and panel styles. Every key in this part uses
 * typeof(CommonContentControls) as its type, so ids must differ across all the partial files: two
 * fields with the same id would be equal keys and find the same entry. No field reads another, so
 * the unspecified initialization order between partial files does not matter here.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries {
    public static partial class CommonContentControls
    {

        public static readonly ResourceKey HeaderedContentControlHeaderDataTemplateKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "HeaderedContentControlHeaderDataTemplate");

        public static readonly ResourceKey HeaderedContentControlStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "HeaderedContentControlStyle");

        public static readonly ResourceKey ExpanderStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "ExpanderStyle");

        public static readonly ResourceKey FooterBorderStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "FooterBorderStyle");

        public static readonly ResourceKey EmptyCellContentStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "EmptyCellContentStyle");


        /// <summary>
        /// The panel keys cover plain, compact, primary and collapsible combinations, each with its
        /// own id; PanelCollapsiblePrimaryCompactStyle, for example, is a separate entry, not a
        /// merge of the compact, primary and collapsible ones.
        /// </summary>
        public static readonly ResourceKey PanelHeaderStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelHeaderStyle");

        public static readonly ResourceKey PanelStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelStyle");

        public static readonly ResourceKey PanelCompactStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelCompactStyle");

        public static readonly ResourceKey PanelPrimaryStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelPrimaryStyle");

        public static readonly ResourceKey PanelPrimaryCompactStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelPrimaryCompactStyle");

        public static readonly ResourceKey PanelCollapsibleStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelCollapsibleStyle");

        public static readonly ResourceKey PanelCollapsibleCompactStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelCollapsibleCompactStyle");

        public static readonly ResourceKey PanelCollapsiblePrimaryStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelCollapsiblePrimaryStyle");

        public static readonly ResourceKey PanelCollapsiblePrimaryCompactStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "PanelCollapsiblePrimaryCompactStyle");

        /// <summary>
        /// A different key from ExpanderStyleKey above, so the two names reach different entries.
        /// </summary>
        public static readonly ResourceKey BasicExpanderStyleKey = new ComponentResourceKey (
            typeof (CommonContentControls),
            "BasicExpanderStyle");

    }
}
