/*
 * Defines WPF resource keys for button-related styles, so code and XAML can name a theme resource
 * through a static field instead of repeating a string. Most fields build a ComponentResourceKey
 * from typeof(CommonButtons) and a string id, and a resource entry declared with that same type
 * and id is what the key resolves to. Several fields are aliases that copy another field's key
 * object, so two names reach one resource. Values are set once by the static initializer in
 * declaration order, which is why each alias sits below the field it copies.
 */
using System.Windows;


namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Holds only static readonly keys and no behaviour; typeof(CommonButtons) serves as the type
    /// half of each key, which also ties lookup to the theme resources of the assembly that defines
    /// this class.
    /// </summary>
    public static class CommonButtons {

        #region Button Chrome

        /// <summary>
        /// Key equality compares both the type and the id string, so a XAML ComponentResourceKey
        /// with TypeInTargetAssembly CommonButtons and ResourceId ButtonChromeDefaultStyle equals
        /// this field and finds the same entry; changing either half on only one side makes the
        /// lookup find nothing.
        /// </summary>
        public static readonly ResourceKey ButtonChromeDefaultStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeDefaultStyle");

        public static readonly ResourceKey ButtonChromePrimaryStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromePrimaryStyle");

        public static readonly ResourceKey ButtonChromeFlatStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeFlatStyle");

        /// <summary>
        /// The hover, pressed and focus chrome keys come in plain, Embedded and Primary variants,
        /// but each is an independent key with its own id; none is derived from another, so each id
        /// that is looked up needs its own entry.
        /// </summary>
        public static readonly ResourceKey ButtonChromeHoverStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeHoverStyle");

        public static readonly ResourceKey ButtonChromeEmbeddedHoverStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeEmbeddedHoverStyle");

        public static readonly ResourceKey ButtonChromePrimaryHoverStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromePrimaryHoverStyle");

        public static readonly ResourceKey ButtonChromePressedStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromePressedStyle");

        public static readonly ResourceKey ButtonChromeEmbeddedPressedStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeEmbeddedPressedStyle");

        public static readonly ResourceKey ButtonChromeCheckedStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeCheckedStyle");

        public static readonly ResourceKey ButtonChromeFocusStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeFocusStyle");

        public static readonly ResourceKey ButtonChromeEmbeddedFocusStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeEmbeddedFocusStyle");

        public static readonly ResourceKey ButtonChromePrimaryFocusStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromePrimaryFocusStyle");

        /// <summary>
        /// A separate id from ButtonChromeCheckedStyle above, so the checked and toggled chrome
        /// names reach two different entries.
        /// </summary>
        public static readonly ResourceKey ButtonChromeToggledStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeToggledStyle");

        #endregion



        #region Button Styles

        /// <summary>
        /// Target of four aliases below (GenericButtonStyleKey, DefaultButtonStyleKey,
        /// GenericAutobahnButtonStyleKey and SecondaryNormalAutobahnButtonStyleKey), so the entry
        /// under the id ButtonDefaultStyle is what all five names resolve to.
        /// </summary>
        public static readonly ResourceKey ButtonDefaultStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonDefaultStyle");

        /// <summary>
        /// PrimaryNormalAutobahnButtonStyleKey copies this key, so both names resolve to the
        /// ButtonPrimaryStyle entry.
        /// </summary>
        public static readonly ResourceKey ButtonPrimaryStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonPrimaryStyle");

        public static readonly ResourceKey ButtonEmbeddedStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonEmbeddedStyle");

        /// <summary>
        /// Copies the reference held by ButtonDefaultStyleKey rather than building a new key; this
        /// works only because that field is declared above, since static initializers run top to
        /// bottom and a field read before its own initializer still holds null.
        /// </summary>
        public static readonly ResourceKey GenericButtonStyleKey = ButtonDefaultStyleKey;

        public static readonly ResourceKey XButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "XButtonStyle");

        /// <summary>
        /// Another alias of ButtonDefaultStyleKey; it is the same key object, so a lookup through
        /// either name returns the same entry.
        /// </summary>
        public static readonly ResourceKey DefaultButtonStyleKey = ButtonDefaultStyleKey;

        /// <summary>
        /// The id is BorderlessButton, without the Style suffix most ids here carry; matching is on
        /// this exact string, so the resource entry must use it.
        /// </summary>
        public static readonly ResourceKey BorderlessButtonKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "BorderlessButton");

        public static readonly ResourceKey CommandButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "CommandButtonStyle");

        public static readonly ResourceKey ProcessButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ProcessButtonStyle");

        public static readonly ResourceKey GreenButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "GreenButtonStyle");

        public static readonly ResourceKey ScrollButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ScrollButtonStyle");

        public static readonly ResourceKey ComboBoxToggleButtonBaseStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ComboBoxToggleButtonBaseStyle");

        public static readonly ResourceKey ComboBoxToggleButtonStandardStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ComboBoxToggleButtonStandardStyle");

        public static readonly ResourceKey HyperlinkStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "HyperlinkStyle");

        public static readonly ResourceKey ExpanderHeaderStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ExpanderHeaderStyle");

        public static readonly ResourceKey RightDownTriangleToggleButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "RightDownTriangleToggleButtonStyle");

        public static readonly ResourceKey PopupWindowExpanderHeaderStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "PopupWindowExpanderHeaderStyle");

        public static readonly ResourceKey ABNavButtonStyleKey = new ComponentResourceKey ( 
            typeof (CommonButtons),
            "ABNavButtonStyle");

        public static readonly ResourceKey AddOnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "AddOnButtonStyle");

        public static readonly ResourceKey TriangleButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "TriangleButtonStyle");

        public static readonly ResourceKey UpTriangleButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "UpTriangleButtonStyle");

        /// <summary>
        /// Alias of ButtonDefaultStyleKey like GenericButtonStyleKey; no separate resource is
        /// looked up for this name.
        /// </summary>
        public static readonly ResourceKey GenericAutobahnButtonStyleKey = ButtonDefaultStyleKey;

        public static readonly ResourceKey PrimaryAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "PrimaryAutobahnButtonStyle");

        /// <summary>
        /// Alias of ButtonPrimaryStyleKey, declared after it for the same initialization-order
        /// reason; PrimaryAutobahnButtonStyleKey above has its own id and is not linked to this
        /// one.
        /// </summary>
        public static readonly ResourceKey PrimaryNormalAutobahnButtonStyleKey = ButtonPrimaryStyleKey;

        public static readonly ResourceKey PrimarySmallAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "PrimarySmallAutobahnButtonStyle");

        public static readonly ResourceKey SecondaryAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "SecondaryAutobahnButtonStyle");

        public static readonly ResourceKey ButtonFlatStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonFlatStyle");

        /// <summary>
        /// Alias of ButtonFlatStyleKey, which must stay declared earlier in this file so the copy
        /// does not read null during static initialization.
        /// </summary>
        public static readonly ResourceKey LightweightButtonStyleKey = ButtonFlatStyleKey;

        /// <summary>
        /// Reuses the key owned by CommonThemes instead of creating one here, so this name finds
        /// whatever entry that key resolves to; reading another class's static field runs that
        /// class's static initialization first, so the within-file ordering rule does not apply to
        /// it.
        /// </summary>
        public static readonly ResourceKey ABTabButtonIconHoverForegroundBrushKey = CommonThemes.ABTabButtonIconHoverForegroundBrushKey;

        /// <summary>
        /// The id keeps the Key suffix that the field name has, and matching is by this exact
        /// string, so the resource entry must be declared with
        /// PrimaryButtonPressedInnerShadowStyleKey as its id.
        /// </summary>
        public static readonly ResourceKey PrimaryButtonPressedInnerShadowStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "PrimaryButtonPressedInnerShadowStyleKey");

        /// <summary>
        /// The field name and the id differ: lookups through ABLabelTextForegroundKey reach the
        /// entry declared with id ButtonLabelTextForegroundKey.
        /// </summary>
        public static readonly ResourceKey ABLabelTextForegroundKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonLabelTextForegroundKey");

        /// <summary>
        /// Alias of ButtonDefaultStyleKey, so this name and the default button style are one
        /// resource, while SecondaryAutobahnButtonStyleKey and SecondarySmallAutobahnButtonStyleKey
        /// each have their own ids and entries.
        /// </summary>
        public static readonly ResourceKey SecondaryNormalAutobahnButtonStyleKey = ButtonDefaultStyleKey;

        public static readonly ResourceKey SecondarySmallAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "SecondarySmallAutobahnButtonStyle");

        /// <summary>
        /// The Icon keys here and below are three independent keys; the Normal and Small variants
        /// are not derived from this one.
        /// </summary>
        public static readonly ResourceKey IconAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "IconAutobahnButtonStyle");

        public static readonly ResourceKey IconNormalAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "IconNormalAutobahnButtonStyle");

        public static readonly ResourceKey IconSmallAutobahnButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "IconSmallAutobahnButtonStyle");

        public static readonly ResourceKey ExportToExcelButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ExportToExcelButtonStyle");

        public static readonly ResourceKey CascadingButtonKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "CascadingButton");

        public static readonly ResourceKey ToggleWrenchButtonStyleKey = new ComponentResourceKey (
           typeof (CommonButtons),
           "ToggleWrenchButtonStyle");

        /// <summary>
        /// A separate key from ToggleWrenchButtonStyleKey; the tooltip entry is looked up only
        /// through this id.
        /// </summary>
        public static readonly ResourceKey ToggleWrenchButtonTooltipStyleKey = new ComponentResourceKey (
             typeof (CommonButtons),
             "ToggleWrenchButtonTooltipStyle");


        public static readonly ResourceKey CommandAutobahnButtonStyleKey = new ComponentResourceKey (
             typeof (CommonButtons),
             "CommandAutobahnButtonStyle");

        public static readonly ResourceKey IconFocusVisualStyleKey = new ComponentResourceKey (
                            typeof (CommonButtons),
                            "IconFocusVisualStyle");

        /// <summary>
        /// RemoveButton and LiveButton, like BorderlessButton and CascadingButton, have ids without
        /// a Style suffix, and the entries must use those exact strings.
        /// </summary>
        public static readonly ResourceKey RemoveButtonKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "RemoveButton");

        public static readonly ResourceKey LiveButtonKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "LiveButton");

        public static readonly ResourceKey GenericAutobahnRadioButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "GenericAutobahnRadioButtonStyle");

        public static readonly ResourceKey AutobahnToggleButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "AutobahnToggleButtonStyle");

        public static readonly ResourceKey DirectModeButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "DirectModeButtonStyle");

        public static readonly ResourceKey ConfirmationModeButtonStyleKey = new ComponentResourceKey (
           typeof (CommonButtons),
           "ConfirmationModeButtonStyle");

        public static readonly ResourceKey SubmitButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "SubmitButtonStyle");

        /// <summary>
        /// Its id is distinct from the ComboBoxToggleButtonBaseStyle and
        /// ComboBoxToggleButtonStandardStyle ids above, so it needs its own entry.
        /// </summary>
        public static readonly ResourceKey ComboBoxToggleButtonFlatStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ComboBoxToggleButtonFlatStyle");
        #endregion


        #region other

        /// <summary>
        /// Keys in this region are built and matched the same way as those above; the region only
        /// groups them. ComboBoxToggleStyle is a different id from every ComboBoxToggleButton id in
        /// this class.
        /// </summary>
        public static readonly ResourceKey ComboBoxToggleStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ComboBoxToggleStyle");

        public static readonly ResourceKey ClearImageButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ClearImageButtonStyle");

        public static readonly ResourceKey TabHeaderCloseButtonStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "TabHeaderCloseButtonStyle");

        /// <summary>
        /// Sits apart from the chrome region but works like the chrome keys; its id differs from
        /// ButtonChromeEmbeddedHoverStyle and the other embedded chrome ids, so it reaches a
        /// separate entry.
        /// </summary>
        public static readonly ResourceKey ButtonChromeEmbeddedStyleKey = new ComponentResourceKey (
            typeof (CommonButtons),
            "ButtonChromeEmbeddedStyle");

        #endregion

    }
}
