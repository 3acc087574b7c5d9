/*
 * Defines the lookup keys for the text block styles, mostly one ComponentResourceKey per style
 * built from CommonTextBlock and an id string, plus one field that reuses another field's key
 * object. Consumers find a style only where a dictionary holds a resource under an equal key. The
 * keys are created once, in textual order, during type initialization, and that order matters for
 * the reused key.
 */
using System.Windows;
using BrariVan.Controls.Definitions;
using Status = BrariVan.Controls.Definitions.Status;

namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Holds static keys only; the type anchors each key's equality and the theme-dictionary lookup
    /// in its assembly.
    /// </summary>
    public static class CommonTextBlock
    {
        #region ABText
        /// <summary>
        /// ABText, ABText2 and their Bigger forms are separate ids, and none resolves to another
        /// when its own definition is missing.
        /// </summary>
        public static readonly ResourceKey ABTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABText");
        #endregion

        #region ABTextBigger
        public static readonly ResourceKey ABTextBiggerKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABTextBigger");
        #endregion

        #region ABTextInfoWindow
        public static readonly ResourceKey ABTextInfoWindowKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABTextInfoWindow");
        #endregion

        #region ABTextPopupWindowHeader
        public static readonly ResourceKey ABTextPopupWindowHeaderKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABTextPopupWindowHeader");
        #endregion

        #region ABTextBoldInfoWindow
        public static readonly ResourceKey ABTextBoldInfoWindowKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABTextBoldInfoWindow");
        #endregion

        #region ABStatusBarText
        public static readonly ResourceKey ABStatusBarTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABStatusBarText");
        #endregion

        #region ABHeadingText
        public static readonly ResourceKey ABHeadingTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABHeadingText");
        #endregion

        #region ABBoldText
        public static readonly ResourceKey ABBoldTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABBoldText");
        #endregion

        /// <summary>
        /// Copies the reference held by ABBoldTextKey, so both fields are the same key and reach
        /// the resource defined under ABBoldText; no resource id ABLabelTextBoldLight is created.
        /// Static initializers run in textual order, so this line must stay below ABBoldTextKey:
        /// placed above it, the field would copy null.
        /// </summary>
        public static readonly ResourceKey ABLabelTextBoldLightKey = ABBoldTextKey;

        #region ABBoldText2
        public static readonly ResourceKey ABBoldText2Key
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABBoldText2");
        #endregion

        #region ABText2
        public static readonly ResourceKey ABText2Key
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABText2");
        #endregion

        #region ABText2Bigger
        public static readonly ResourceKey ABText2BiggerKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABText2Bigger");
        #endregion

        #region EmptyFieldText
        public static readonly ResourceKey EmptyFieldTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "EmptyFieldText");
        #endregion

        #region CanBeDisabledTextBlockStyle && CanBeDisabledTextBlockStyleKey
        /// <summary>
        /// The id lacks the Key suffix that the field name has; lookups use the id string, not the
        /// field name.
        /// </summary>
        public static readonly ResourceKey CanBeDisabledTextBlockStyleKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "CanBeDisabledTextBlockStyle");
        #endregion

        #region ABTextMessageBox
        public static readonly ResourceKey ABTextMessageBoxKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABTextMessageBox");
        #endregion

        #region ABTextMessageBoxCaption
        public static readonly ResourceKey ABTextMessageBoxCaptionKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABTextMessageBoxCaption");
        #endregion

        #region ABLabelText
        public static readonly ResourceKey ABLabelTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelText");
        #endregion

        #region ABLabelTextBold
        /// <summary>
        /// Unlike ABLabelTextBoldLightKey, this is its own key with id ABLabelTextBold, so it is
        /// not equal to ABBoldTextKey and needs a separate definition.
        /// </summary>
        public static readonly ResourceKey ABLabelTextBoldKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelTextBold");
        #endregion

        #region ABLabelTextBigger
        public static readonly ResourceKey ABLabelTextBiggerKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelTextBigger");
        #endregion

        #region ABLabelTextBiggerBold
        public static readonly ResourceKey ABLabelTextBiggerBoldKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelTextBiggerBold");
        #endregion

        #region ABLabelTextBiggerBoldCanBeDisabled
        /// <summary>
        /// Each combination of Bigger, Bold and CanBeDisabled is a separate id, and lookup never
        /// combines keys. Whether this resource builds on the simpler ones is decided where it is
        /// defined.
        /// </summary>
        public static readonly ResourceKey ABLabelTextBiggerBoldCanBeDisabledKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelTextBiggerBoldCanBeDisabled");
        #endregion

        #region ABWatermarkText
        public static readonly ResourceKey ABWatermarkTextKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABWatermarkText");
        #endregion

        #region ABLabelTextInverted
        public static readonly ResourceKey ABLabelTextInvertedKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelTextInverted");
        #endregion

        #region ABLabelTextInvertedBiggerBold
        public static readonly ResourceKey ABLabelTextInvertedBiggerBoldKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ABLabelTextInvertedBiggerBold");
        #endregion

        #region CaptionTextBlock
        public static readonly ResourceKey CaptionTextBlockKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "CaptionTextBlock");
        #endregion

        #region ValueTextBlock
        public static readonly ResourceKey ValueTextBlockKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "ValueTextBlock");
        #endregion

        #region TextBlockCleanStyle
        /// <summary>
        /// A missing definition for this key surfaces only at lookup, not when the class
        /// initializes.
        /// </summary>
        public static readonly ResourceKey TextBlockCleanStyleKey
            = new ComponentResourceKey(typeof(CommonTextBlock), "TextBlockCleanStyle");
        #endregion
    }
}
