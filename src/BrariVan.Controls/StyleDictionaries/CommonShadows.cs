/*
 * Holds the lookup keys for a set of shadow styles, one public static readonly
 * ComponentResourceKey per style, each pairing the CommonShadows type with a fixed id string. Code
 * and XAML use these fields to find the matching resources, so a style is reached only where some
 * dictionary defines a resource under a key equal to one of these. The class keeps no state beyond
 * the keys, which are built once during type initialization and shared by every caller, and no
 * call order is needed. No style content lives here, so a shadow's look is changed where its
 * resource is defined.
 */
using System.Windows;
using BrariVan.Controls.Definitions;

namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Static, so it serves only as a holder for keys and as their anchor type. Its typeof is the
    /// first half of every key, and when no element or application dictionary holds a key, WPF uses
    /// that type's assembly to find the theme dictionary to search.
    /// </summary>
    public static class CommonShadows
    {
        #region ShadowStyle

        /// <summary>
        /// Two ComponentResourceKey objects are equal when both the type and the id are equal. A
        /// XAML definition keyed as a ComponentResourceKey with TypeInTargetAssembly set to
        /// CommonShadows and ResourceId ShadowStyle therefore matches this field, even though it is
        /// a different instance. The same id under another type would not match.
        /// </summary>
        public static readonly ResourceKey ShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ShadowStyle");

        #endregion
        #region InnerShadowStyle

        /// <summary>
        /// The id comparison is plain string equality and is case-sensitive: a resource keyed
        /// InnerShadowStyle is found, but one keyed innershadowstyle is not.
        /// </summary>
        public static readonly ResourceKey InnerShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "InnerShadowStyle");

        #endregion
        #region NullShadowStyle

        /// <summary>
        /// When a lookup of this key, or of any key here, finds nothing, WPF's usual rules apply. A
        /// StaticResource reference throws when the XAML loads, FindResource throws,
        /// TryFindResource returns null, and a DynamicResource reference leaves the property at its
        /// default.
        /// </summary>
        public static readonly ResourceKey NullShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "NullShadowStyle");

        #endregion
        #region BorderDropShadowStyle

        /// <summary>
        /// The base key and the numbered variants below are unrelated keys. Lookup has no fallback
        /// from BorderDropShadowStyle2 or BorderDropShadowStyle3 to this one, so each needs its own
        /// definition.
        /// </summary>
        public static readonly ResourceKey BorderDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "BorderDropShadowStyle");

        #endregion

        #region BorderDropShadowStyle2

        public static readonly ResourceKey BorderDropShadowStyle2Key
            = new ComponentResourceKey(typeof(CommonShadows), "BorderDropShadowStyle2");

        #endregion

        #region BorderDropShadowStyle3

        public static readonly ResourceKey BorderDropShadowStyle3Key
            = new ComponentResourceKey(typeof(CommonShadows), "BorderDropShadowStyle3");

        #endregion

        #region BorderNoRadiusDropShadowStyle

        public static readonly ResourceKey BorderNoRadiusDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "BorderNoRadiusDropShadowStyle");

        #endregion
        #region InnerGlowDropShadowStyle

        public static readonly ResourceKey InnerGlowDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "InnerGlowDropShadowStyle");

        #endregion
        #region InnerGlowInnerShadowStyle

        /// <summary>
        /// Lookups match on the id string, not on the field name. Renaming this field only affects
        /// code or x:Static references to it, while changing the string in the constructor breaks
        /// every definition keyed with the old id.
        /// </summary>
        public static readonly ResourceKey InnerGlowInnerShadowStyle2Key
            = new ComponentResourceKey(typeof(CommonShadows), "InnerGlowInnerShadowStyle2");

        #endregion
        #region InnerGlowDropShadowStyle3

        public static readonly ResourceKey InnerGlowDropShadowStyle3Key
            = new ComponentResourceKey(typeof(CommonShadows), "InnerGlowDropShadowStyle3");

        #endregion

        #region ButtonDropShadowStyle

        /// <summary>
        /// The three button keys are independent resources. Nothing derives
        /// ButtonCheckedDropShadowStyleKey or ButtonOverDropShadowStyleKey from this key, so
        /// anything that shows those shadows must reference those keys directly.
        /// </summary>
        public static readonly ResourceKey ButtonDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ButtonDropShadowStyle");

        #endregion
        #region ButtonCheckedDropShadowStyle

        public static readonly ResourceKey ButtonCheckedDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ButtonCheckedDropShadowStyle");

        #endregion
        #region ButtonOverDropShadowStyle

        public static readonly ResourceKey ButtonOverDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ButtonOverDropShadowStyle");

        #endregion
        #region LeftDropShadowStyle

        public static readonly ResourceKey LeftDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "LeftDropShadowStyle");

        #endregion
        #region RightDropShadowStyle

        public static readonly ResourceKey RightDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "RightDropShadowStyle");

        #endregion
        #region PathDropShadowStyle

        public static readonly ResourceKey PathDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "PathDropShadowStyle");

        #endregion
        #region TextDropShadowStyle

        /// <summary>
        /// TextDropShadowStyle and TextDropShadowStyle2 differ only by the trailing digit in the
        /// id, which is enough to make them distinct keys.
        /// </summary>
        public static readonly ResourceKey TextDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "TextDropShadowStyle");

        #endregion

        #region TextDropShadowStyle2

        public static readonly ResourceKey TextDropShadowStyle2Key
            = new ComponentResourceKey(typeof(CommonShadows), "TextDropShadowStyle2");

        #endregion

        #region PortletBorderDropShadowStyle

        public static readonly ResourceKey PortletBorderDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "PortletBorderDropShadowStyle");

        #endregion
        #region ChromeStatusBorderDropShadowStyle

        public static readonly ResourceKey ChromeStatusBorderDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ChromeStatusBorderDropShadowStyle");

        #endregion
        #region TransportDisconnectedDropShadowStyle

        public static readonly ResourceKey TransportDisconnectedDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "TransportDisconnectedDropShadowStyle");

        #endregion
        #region RaftingWindowTitleTextDropShadowStyle

        /// <summary>
        /// This key names a resource but does not check that it exists. A missing definition shows
        /// up only at lookup time, not when this class initializes.
        /// </summary>
        public static readonly ResourceKey RaftingWindowTitleTextDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "RaftingWindowTitleTextDropShadowStyle");

        #endregion
        #region UISWindowButtonInnerDropShadowStyle

        public static readonly ResourceKey UISWindowButtonInnerDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "UISWindowButtonInnerDropShadowStyle");

        #endregion
        #region RaftingWindowButtonInnerDropShadowStyle

        public static readonly ResourceKey RaftingWindowButtonInnerDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "RaftingWindowButtonInnerDropShadowStyle");

        #endregion
        #region RaftingWindowButtonDropShadowStyle

        public static readonly ResourceKey RaftingWindowButtonDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "RaftingWindowButtonDropShadowStyle");

        #endregion
        #region ABTabItemDropShadowStyle

        /// <summary>
        /// The id is matched exactly as written, prefix included.
        /// </summary>
        public static readonly ResourceKey ABTabItemDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ABTabItemDropShadowStyle");

        #endregion
        #region ABTabItemInnerDropShadowStyle

        public static readonly ResourceKey ABTabItemInnerDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ABTabItemInnerDropShadowStyle");

        #endregion

        #region ABCheckBoxBorderDropShadowStyle

        public static readonly ResourceKey ABCheckBoxBorderDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ABCheckBoxBorderDropShadowStyle");

        #endregion
        #region ScrollBarThumbShapeShadowStyle

        public static readonly ResourceKey ScrollBarThumbShapeShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ScrollBarThumbShapeShadowStyle");

        #endregion
        #region ScrollBarBackgroundShadowStyle

        public static readonly ResourceKey ScrollBarBackgroundShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ScrollBarBackgroundShadowStyle");

        #endregion
        #region RibbonImageShape1Layer2ShadowStyle

        public static readonly ResourceKey RibbonImageShape1Layer2ShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "RibbonImageShape1Layer2ShadowStyle");

        #endregion
        #region PortletTitleTextDropShadowStyle

        public static readonly ResourceKey PortletTitleTextDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "PortletTitleTextDropShadowStyle");

        #endregion
        #region PortletWindowDropShadowStyle

        public static readonly ResourceKey PortletWindowDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "PortletWindowDropShadowStyle");

        #endregion
        #region TextBoxInnerShadowStyle

        /// <summary>
        /// These ids are tied to the CommonShadows type, so they are distinct from any key in
        /// CommonTextBoxes, even if the same id string were used there.
        /// </summary>
        public static readonly ResourceKey TextBoxInnerShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "TextBoxInnerShadowStyle");

        #endregion
        #region TextBoxTextDropShadowStyle

        public static readonly ResourceKey TextBoxTextDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "TextBoxTextDropShadowStyle");

        #endregion

        #region Border2DropShadowStyle

        public static readonly ResourceKey Border2DropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "Border2DropShadowStyle");

        #endregion
        #region DataGridHeaderBorderShadowStyle

        /// <summary>
        /// DataGridHeaderBorderShadowStyle and DataGridHeaderBottomBorderShadowStyle are separate
        /// ids; defining only one leaves lookups of the other unresolved.
        /// </summary>
        public static readonly ResourceKey DataGridHeaderBorderShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "DataGridHeaderBorderShadowStyle");

        #endregion
        #region DataGridHeaderBottomBorderShadowStyle

        public static readonly ResourceKey DataGridHeaderBottomBorderShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "DataGridHeaderBottomBorderShadowStyle");

        #endregion
        #region FlatComboBoxActiveDropShadowStyle

        public static readonly ResourceKey FlatComboBoxActiveDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "FlatComboBoxActiveDropShadowStyle");

        #endregion
        #region ComboBoxPopupDropShadowStyle

        public static readonly ResourceKey ComboBoxPopupDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ComboBoxPopupDropShadowStyle");

        #endregion
        #region ItemControlRowBorderShadowStyle

        public static readonly ResourceKey ItemControlRowBorderShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ItemControlRowBorderShadowStyle");

        #endregion

        #region ButtonTextShadowStyle

        public static readonly ResourceKey ButtonTextShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ButtonTextShadowStyle");

        #endregion

        #region InfoWindowXButtonDeopShadowStyle

        /// <summary>
        /// The id string is matched exactly as spelled here, so the resource definition must use
        /// InfoWindowXButtonDeopShadowStyle letter for letter. A key with any other spelling is a
        /// separate, unrelated resource.
        /// </summary>
        public static readonly ResourceKey InfoWindowXButtonDeopShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "InfoWindowXButtonDeopShadowStyle");

        #endregion
        #region InfoWindowXTitleTextDropShadowStyle

        public static readonly ResourceKey InfoWindowXTitleTextDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "InfoWindowXTitleTextDropShadowStyle");

        #endregion

        #region PopupWindowTitleTextDropShadowStyle

        public static readonly ResourceKey PopupWindowTitleTextDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "PopupWindowTitleTextDropShadowStyle");

        #endregion
        #region PopupWindowXButtonInnerDropShadowStyle

        public static readonly ResourceKey PopupWindowXButtonInnerDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "PopupWindowXButtonInnerDropShadowStyle");

        #endregion

        #region ContactsBorderInnerDropShadowStyle

        public static readonly ResourceKey ContactsBorderInnerDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ContactsBorderInnerDropShadowStyle");

        #endregion
        #region EnvelopImageDropShadowStyle

        public static readonly ResourceKey EnvelopImageDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "EnvelopImageDropShadowStyle");

        #endregion

        #region ErrorPopupDropShadowStyle

        public static readonly ResourceKey ErrorPopupDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "ErrorPopupDropShadowStyle");

        #endregion
        #region OrderEntryViewOrderIdInnerShadowStyle

        /// <summary>
        /// A new shadow needs both a field like this one and a resource defined under an equal key;
        /// the field alone adds no style.
        /// </summary>
        public static readonly ResourceKey OrderEntryViewOrderIdInnerShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "OrderEntryViewOrderIdInnerShadowStyle");

        #endregion

        #region TooltipDropShadowStyle

        public static readonly ResourceKey TooltipDropShadowStyleKey
            = new ComponentResourceKey(typeof(CommonShadows), "TooltipDropShadowStyle");

        #endregion

        #region SupportButtonPressedInnerShadowStyle

        /// <summary>
        /// Because the field is static readonly, this instance is assigned once during type
        /// initialization and cannot be replaced afterwards, so every consumer holds the same key
        /// object.
        /// </summary>
        public static readonly ResourceKey SupportButtonPressedInnerShadowStyleKey 
            = new ComponentResourceKey(typeof(CommonShadows), "SupportButtonPressedInnerShadowStyle");

        #endregion

    }
}
