/*
 * Collects the lookup keys for text box chrome states, text box styles, templates and colors. Most
 * are ComponentResourceKeys built from CommonTextBoxes and an id. The error, foreground and
 * selection brush fields instead copy key objects from Status and Fill, so text boxes resolve
 * those brushes through the shared definitions rather than through resources of their own.
 */
using System.Windows;
using BrariVan.Controls.Definitions;
using Status = BrariVan.Controls.Definitions.Status;

namespace BrariVan.Controls.StyleDictionaries
{
    // ReSharper disable InconsistentNaming
    public static class CommonTextBoxes
    {
        /// <summary>
        /// Default, hover and focus chrome are three separate ids, and a lookup for the hover or
        /// focus key never falls back to the default one.
        /// </summary>
        public static readonly ResourceKey TextBoxChromeDefaultStyleKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "TextBoxChromeDefaultStyle");

        public static readonly ResourceKey TextBoxChromeHoverStyleKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "TextBoxChromeHoverStyle");

        public static readonly ResourceKey TextBoxChromeFocusStyleKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "TextBoxChromeFocusStyle");

        #region DefaultTextBox

        /// <summary>
        /// Style ids are matched exactly and, together with the type, must equal the key on the
        /// definition. The same id under CommonShadows or CommonTextBlock would be a different key.
        /// </summary>
        public static readonly ResourceKey DefaultTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "DefaultTextBox");

        #endregion
        #region FlatTextBox

        public static readonly ResourceKey FlatTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "FlatTextBox");

        #endregion
        #region EmbeddedTextBox

        public static readonly ResourceKey EmbeddedTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "EmbeddedTextBox");

        #endregion
        #region SimpleTextBox

        public static readonly ResourceKey SimpleTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "SimpleTextBox");

        #endregion
        #region MultilineTextBox

        public static readonly ResourceKey MultilineTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "MultilineTextBox");

        #endregion
        #region InputTextBox

        public static readonly ResourceKey InputTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "InputTextBox");

        #endregion

        #region ABTimeText

        public static readonly ResourceKey ABTimeTextKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "ABTimeText");

        #endregion

        #region DateBoxTextBox

        public static readonly ResourceKey DateBoxTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "DateBoxTextBox");

        #endregion

        #region AmountBoxTextBox

        public static readonly ResourceKey AmountBoxTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "AmountBoxTextBox");

        #endregion

        #region TextBox Colors

        // Background
        public static readonly ResourceKey TextBoxBackgroundErrorBrushKey
            = Status.ErrorSubtleBrushKey;

        //  Border
        public static readonly ResourceKey TextBoxBorderErrorBrushKey
            = Status.ErrorMediumBrushKey;

        // Foreground
        public static readonly ResourceKey TextBoxForegroundNormalBrushKey = Fill.TextBaseBrushKey;

        // Selection
        public static readonly ResourceKey TextBoxSelectionNormalBrushKey = Fill.BrandLightBrushKey;
        /// <summary>
        /// Unlike the selection brush key just above, which reuses Fill's key, this key belongs to
        /// CommonTextBoxes, so its resource must be defined under this type and id.
        /// </summary>
        public static readonly ResourceKey TextBoxSelectionNormalOpacityKey
             = new ComponentResourceKey(typeof(CommonTextBoxes), "TextBoxSelectionNormalOpacity");


        #endregion


        #region AutobahnTextBoxDefaultTemplate
        /// <summary>
        /// The template and the style have separate keys. Looking up the style key never returns
        /// the template, and each key resolves only to a resource defined under its own id.
        /// </summary>
        public static readonly ResourceKey AutobahnTextBoxDefaultTemplateKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "AutobahnTextBoxDefaultTemplate");
        #endregion

        #region AutobahnTextBoxDefaultStyle
        public static readonly ResourceKey AutobahnTextBoxDefaultStyleKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "AutobahnTextBoxDefaultStyle");
        #endregion

        #region IconTextBox

        /// <summary>
        /// The icon and calendar icon variants are distinct ids, each needing its own definition.
        /// </summary>
        public static readonly ResourceKey IconTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "IconTextBox");

        #endregion IconTextBox

        #region CalendarIconTextBox

        public static readonly ResourceKey CalendarIconTextBoxKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "CalendarIconTextBox");

        #endregion CalendarIconTextBox

        #region EmbeddedTextBoxChromeStyle

        /// <summary>
        /// These ids carry the Embedded prefix, so they never match the plain
        /// TextBoxChromeHoverStyle and TextBoxChromeFocusStyle definitions.
        /// </summary>
        public static readonly ResourceKey EmbeddedTextBoxChromeHoverStyleKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "EmbeddedTextBoxChromeHoverStyle");

        public static readonly ResourceKey EmbeddedTextBoxChromeFocusStyleKey
            = new ComponentResourceKey(typeof(CommonTextBoxes), "EmbeddedTextBoxChromeFocusStyle");

        #endregion EmbeddedTextBoxChromeStyle
    }
    // ReSharper restore InconsistentNaming

}
