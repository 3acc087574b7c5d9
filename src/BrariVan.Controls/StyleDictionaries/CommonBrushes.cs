/*
 * Publishes a single static table of WPF resource keys that styles and code use to look up brushes
 * and colours. Each field is a read-only ResourceKey that is created once, when the class is first
 * initialised. It is either a new ComponentResourceKey scoped to CommonBrushes, or a reference to
 * a key held in the Controls.Definitions Fill, Stroke or Status classes. An alias field reads its
 * target field once during that initialisation and then holds the same key object, so a lookup
 * through it finds whatever resource is stored under the definitions key. Nothing here creates or
 * stores a brush; it only names where one is expected.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Defines keys for brushes usually not declared in a template.
    /// If a brush key is declared in a template then use it, rather than
    /// duplications of brush keys.
    /// </summary>
    public static class CommonBrushes
    {
        #region Status light brushes

        /// <summary>
        /// Every ComponentResourceKey in this class uses typeof(CommonBrushes) as its type and a
        /// resource id equal to the field name without a trailing "Key". ComponentResourceKey
        /// compares type and id for equality, so a dictionary entry keyed with the same pair in
        /// XAML matches the field. The resource must be defined under that pair, or a
        /// StaticResource lookup fails and a DynamicResource lookup leaves the property unresolved.
        /// </summary>
        public static readonly ResourceKey StatusLightGreen = new ComponentResourceKey(typeof(CommonBrushes), "StatusLightGreen");
        public static readonly ResourceKey StatusLightAmber = new ComponentResourceKey(typeof(CommonBrushes), "StatusLightAmber");
        public static readonly ResourceKey StatusLightRed = new ComponentResourceKey(typeof(CommonBrushes), "StatusLightRed");
        /// <summary>
        /// The ids "StatusGreen", "StatusAmber" and "StatusRed" differ from the "StatusLight" ids
        /// above them, so they are six separate keys. A resource defined for one does not answer
        /// lookups for another.
        /// </summary>
        public static readonly ResourceKey StatusGreen = new ComponentResourceKey(typeof(CommonBrushes), "StatusGreen");
        public static readonly ResourceKey StatusAmber = new ComponentResourceKey(typeof(CommonBrushes), "StatusAmber");
        public static readonly ResourceKey StatusRed = new ComponentResourceKey(typeof(CommonBrushes), "StatusRed");

        #endregion

        #region Legacy Brush keys

        /// <summary>
        /// This region mixes two kinds of field with the same declared type: keys that get their
        /// own resource id here, and aliases that reuse a definitions key. Only the initializer
        /// shows which kind a field is. Changing an alias's target moves every consumer of that
        /// field to another resource, while changing an own key's id string requires the matching
        /// XAML key to change too.
        /// </summary>
        public static readonly ResourceKey ABTransparentWhiteKey = new ComponentResourceKey(typeof(CommonBrushes), "ABTransparentWhite");
        public static readonly ResourceKey ABBlackKey = new ComponentResourceKey(typeof(CommonBrushes), "ABBlack");
        public static readonly ResourceKey ABDarkBlueKey = new ComponentResourceKey(typeof(CommonBrushes), "ABDarkBlue");
        public static readonly ResourceKey ABDarkGreenKey = new ComponentResourceKey(typeof(CommonBrushes), "ABDarkGreen");
        public static readonly ResourceKey ABDarkRedKey = new ComponentResourceKey(typeof(CommonBrushes), "ABDarkRed");
        public static readonly ResourceKey ABGreenKey = new ComponentResourceKey(typeof(CommonBrushes), "ABGreen");
        /// <summary>
        /// The id is "ABGreyColor", while the brush-named key further down uses "ABGreyBrush". The
        /// two do not share a resource.
        /// </summary>
        public static readonly ResourceKey ABGreyColorKey = new ComponentResourceKey(typeof(CommonBrushes), "ABGreyColor");
        public static readonly ResourceKey ABLightAmberKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightAmber");
        public static readonly ResourceKey ABLightGreyKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightGrey");
        /// <summary>
        /// "ABLightGrey", "ABLightGrey2" and the later "ABLightGreyBrush", "ABLightGrey2Brush" and
        /// "ABLightGreyA50Brush" ids are five distinct keys, so each needs its own resource entry.
        /// </summary>
        public static readonly ResourceKey ABLightGrey2Key = new ComponentResourceKey(typeof(CommonBrushes), "ABLightGrey2");
        public static readonly ResourceKey ABLightRedKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightRed");
        public static readonly ResourceKey ABLightSolidGreyKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightSolidGrey");
        public static readonly ResourceKey ABMedGreyKey = new ComponentResourceKey(typeof(CommonBrushes), "ABMedGrey");
        public static readonly ResourceKey ABMedGrey2Key = new ComponentResourceKey(typeof(CommonBrushes), "ABMedGrey2");
        public static readonly ResourceKey ABMidBlueKey = new ComponentResourceKey(typeof(CommonBrushes), "ABMidBlue");
        public static readonly ResourceKey ABMidBlue2Key = new ComponentResourceKey(typeof(CommonBrushes), "ABMidBlue2");
        public static readonly ResourceKey ABNullKey = new ComponentResourceKey(typeof(CommonBrushes), "ABNull");
        public static readonly ResourceKey ABRedKey = new ComponentResourceKey(typeof(CommonBrushes), "ABRed");
        public static readonly ResourceKey ABTransparentBlackKey = new ComponentResourceKey(typeof(CommonBrushes), "ABTransparentBlack");
        public static readonly ResourceKey ABWhiteSmokeKey = new ComponentResourceKey(typeof(CommonBrushes), "ABWhiteSmoke");
        /// <summary>
        /// This is the first alias. It holds the very key object stored in Fill.TextBaseBrushKey,
        /// so DefaultForegroundBrushKey, ContactControlTextBrushKey and ABPopupForegroundBrushKey
        /// all resolve to one resource. Redefining that resource changes all three at once.
        /// </summary>
        public static readonly ResourceKey DefaultForegroundBrushKey = Controls.Definitions.Fill.TextBaseBrushKey;
        /// <summary>
        /// This key sits between aliases but is an own key with id "DefaultShadowBrush", so its
        /// resource must be supplied under the CommonBrushes scope.
        /// </summary>
        public static readonly ResourceKey DefaultShadowBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "DefaultShadowBrush");
        public static readonly ResourceKey WindowBorderBrushKey = Controls.Definitions.Stroke.ContrastStrongBrushKey;
        /// <summary>
        /// ControlBorderFocused2BrushKey, SimpleShellTabItemBorderBrushKey and this field all take
        /// Stroke.AccentStrongBrushKey. Pointing one of them elsewhere separates it from the
        /// others, but editing the shared resource affects them all.
        /// </summary>
        public static readonly ResourceKey ControlBorderFocusedBrushKey = Controls.Definitions.Stroke.AccentStrongBrushKey;
        /// <summary>
        /// Fill.BasicStrongBrushKey backs this field and also SeparatorBrushKey,
        /// SimpleShellTabItemInactiveBrushKey, SimpleShellTabControlContentHeaderBrushKey,
        /// ABDisabledForegroundBrushKey and ABHorizontalDividerBrushKey. Six names therefore share
        /// one brush.
        /// </summary>
        public static readonly ResourceKey ShapeBrushKey = Controls.Definitions.Fill.BasicStrongBrushKey;
        public static readonly ResourceKey SpotDateBorderBrushKey = Controls.Definitions.Stroke.StatusWarningBrushKey;
        /// <summary>
        /// The calendar spot background aliases Fill.StatusWarningBrushKey and the spot border
        /// aliases Stroke.StatusWarningBrushKey. SpotBackgroundBrushKey near the end instead uses
        /// Status.WarningLightBrushKey, so these are three different targets.
        /// </summary>
        public static readonly ResourceKey CalendarSpotBackgroundBrushKey = Controls.Definitions.Fill.StatusWarningBrushKey;
        public static readonly ResourceKey CalendarTodayBorderBrushKey = Controls.Definitions.Stroke.AccentMediumBrushKey;
        public static readonly ResourceKey LightShapeBrushKey = Controls.Definitions.Fill.ContrastLightBrushKey;
        public static readonly ResourceKey SeparatorBrushKey = Controls.Definitions.Fill.BasicStrongBrushKey;
        /// <summary>
        /// ExclamationBorderBrushKey is an own key, while ExclamationBrushKey below aliases
        /// Status.ErrorBaseBrushKey. The pair therefore comes from two different dictionaries.
        /// </summary>
        public static readonly ResourceKey ExclamationBorderBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ExclamationBorderBrush");
        public static readonly ResourceKey ListBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey EmptyFieldForegroundBrushKey = Controls.Definitions.Fill.TextLightBrushKey;
        public static readonly ResourceKey ControlBorderFocused2BrushKey = Controls.Definitions.Stroke.AccentStrongBrushKey;
        /// <summary>
        /// Status.ErrorBaseBrushKey is also the target of ABStatusPopupBorderBrushKey and
        /// ABTransportRedBrushKey, so these three keys always return the same resource.
        /// </summary>
        public static readonly ResourceKey ExclamationBrushKey = Controls.Definitions.Status.ErrorBaseBrushKey;
        public static readonly ResourceKey TransparentBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "TransparentBrush");
        public static readonly ResourceKey LightSmokeBackgroundBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "LightSmokeBackgroundBrush");
        /// <summary>
        /// The SimpleShell keys are all aliases. The window background and the tab-item inactive
        /// and content-header keys use plain Fill keys, while the header and the active tab use
        /// Gradient Fill keys, so swapping one for the other also changes the brush kind.
        /// </summary>
        public static readonly ResourceKey SimpleShellWindowBackgroundBrushKey = Controls.Definitions.Fill.BrandStrongBrushKey;
        public static readonly ResourceKey SimpleShellWindowBorderBrushKey = Controls.Definitions.Fill.GenericShadeMediumBrushKey;
        public static readonly ResourceKey SimpleShellTabItemActiveBrushKey = Controls.Definitions.Fill.GradientBasicStrongBrushKey;
        public static readonly ResourceKey SimpleShellTabItemInactiveBrushKey = Controls.Definitions.Fill.BasicStrongBrushKey;
        public static readonly ResourceKey SimpleShellTabControlContentHeaderBrushKey = Controls.Definitions.Fill.BasicStrongBrushKey;
        public static readonly ResourceKey SimpleShellTabItemBackgroundBrushKey = Controls.Definitions.Fill.AccentStrongBrushKey;
        public static readonly ResourceKey SimpleShellTabItemBorderBrushKey = Controls.Definitions.Stroke.AccentStrongBrushKey;
        public static readonly ResourceKey SimpleShellWindowHeaderBrushKey = Controls.Definitions.Fill.GradientBrandStrongBrushKey;
        public static readonly ResourceKey SimpleShellTabControlTopDivideBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey SimpleShellTabControlVerticalDivideBrushKey = Controls.Definitions.Stroke.BasicStrongBrushKey;
        public static readonly ResourceKey ABPortletBackgroundBrushKey = Controls.Definitions.Fill.BasicSubtleBrushKey;
        /// <summary>
        /// Both tooltip keys alias Fill.GenericOverlayMessageBrushKey, so the "2" variant gives no
        /// separate resource.
        /// </summary>
        public static readonly ResourceKey ABTooltipBackgroundBrushKey = Controls.Definitions.Fill.GenericOverlayMessageBrushKey;
        public static readonly ResourceKey ABTooltipBackgroundBrush2Key = Controls.Definitions.Fill.GenericOverlayMessageBrushKey;
        public static readonly ResourceKey ABWhiteKey = new ComponentResourceKey(typeof(CommonBrushes), "ABWhite");
        public static readonly ResourceKey ABWhiteBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABWhiteBrush");
        public static readonly ResourceKey ABStatusBarBackgroundBrushKey = Controls.Definitions.Stroke.ContrastStrongBrushKey;
        public static readonly ResourceKey ABLightGreyA50BrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightGreyA50Brush");
        public static readonly ResourceKey ABMedGreyBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABMedGreyBrush");
        /// <summary>
        /// ABBorderKey aliases Stroke.ContrastLightColorKey, and ABBorderBrushKey on the next line
        /// aliases Stroke.ContrastLightBrushKey. These are two different definitions keys, and one
        /// cannot stand in for the other in a lookup. The same ColorKey/BrushKey pairing repeats
        /// for the icon, validation, divider, separator, command text, popup foreground and status
        /// popup border keys.
        /// </summary>
        public static readonly ResourceKey ABBorderKey = Controls.Definitions.Stroke.ContrastLightColorKey;
        public static readonly ResourceKey ABBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey ABBorderBlackBrushKey = Controls.Definitions.Fill.GenericShadeStrongBrushKey;
        public static readonly ResourceKey ABPureBlackBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABPureBlackBrush");
        public static readonly ResourceKey ABIconKey = Controls.Definitions.Fill.GenericGlyphBaseColorKey;
        public static readonly ResourceKey ABIconBrushKey = Controls.Definitions.Fill.GenericGlyphBaseBrushKey;
        public static readonly ResourceKey ABCyanBackgroundKey = new ComponentResourceKey(typeof(CommonBrushes), "ABCyanBackground");
        public static readonly ResourceKey ABCyanBackgroundBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABCyanBackgroundBrush");
        public static readonly ResourceKey ABCyanShadowKey = new ComponentResourceKey(typeof(CommonBrushes), "ABCyanShadow");
        public static readonly ResourceKey ABDarkBlueTextBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABDarkBlueTextBrush");
        /// <summary>
        /// The "Bottom" keys alias ColorKey entries (Fill.BasicBaseColorKey and
        /// Fill.AccentStrongColorKey). The matching "Background" brush keys further on alias
        /// Gradient...BrushKey entries, so the two families point at different resources.
        /// </summary>
        public static readonly ResourceKey ABDefaultButtonBackgroundBottomKey = Controls.Definitions.Fill.BasicBaseColorKey;
        public static readonly ResourceKey ABDefaultProcessButtonBackgroundBottomKey = Controls.Definitions.Fill.AccentStrongColorKey;
        /// <summary>
        /// ABGridAlternativeRowKey takes Fill.BasicSubtleColorKey, and ABGridAlternativeRowBrushKey
        /// takes Fill.BasicSubtleBrushKey. Fill.BasicSubtleBrushKey is also behind the portlet,
        /// dark panel, command area and contact control backgrounds.
        /// </summary>
        public static readonly ResourceKey ABGridAlternativeRowKey = Controls.Definitions.Fill.BasicSubtleColorKey;
        public static readonly ResourceKey ABGridHeaderHorizontalLinesBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey ABGridHeaderBottomBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey ABGridAlternativeRowBrushKey = Controls.Definitions.Fill.BasicSubtleBrushKey;
        public static readonly ResourceKey ABGridHeaderBrushKey = Controls.Definitions.Fill.GradientBasicStrongPlainBrushKey;
        /// <summary>
        /// The validation border keys come from the Stroke class and the validation background keys
        /// from the Fill class, each with a color and a brush variant. The date-highlight keys
        /// further down reuse the brush variants, so invalid dates and validation errors share
        /// resources.
        /// </summary>
        public static readonly ResourceKey ABValidationBorderKey = Controls.Definitions.Stroke.StatusErrorColorKey;
        public static readonly ResourceKey ABValidationBorderBrushKey = Controls.Definitions.Stroke.StatusErrorBrushKey;
        public static readonly ResourceKey ABValidationBackgroundKey = Controls.Definitions.Fill.StatusErrorColorKey;
        public static readonly ResourceKey ABValidationBackgroundBrushKey = Controls.Definitions.Fill.StatusErrorBrushKey;
        /// <summary>
        /// Fill.GradientBasicSubtlePlainReversedBrushKey is used only here in this class.
        /// SeparatorCheckableItemBrushKey uses a different Reversed key from the Contrast family.
        /// </summary>
        public static readonly ResourceKey ABTextInputGradientBrushKey = Controls.Definitions.Fill.GradientBasicSubtlePlainReversedBrushKey;
        public static readonly ResourceKey DarkPanelSolidColorBrushKey = Controls.Definitions.Fill.BasicSubtleBrushKey;
        public static readonly ResourceKey ABDefaultButtonBackgroundBrushKey = Controls.Definitions.Fill.GradientBasicBasePlainBrushKey;
        /// <summary>
        /// The process-button default and rollover keys alias GradientAccentStrong and
        /// GradientAccentMedium. The green button pair below aliases Status gradients in the same
        /// Base/Medium pattern.
        /// </summary>
        public static readonly ResourceKey ABDefaultProcessButtonBackgroundBrushKey = Controls.Definitions.Fill.GradientAccentStrongBrushKey;
        public static readonly ResourceKey ABRolloverProcessButtonBackgroundBrushKey = Controls.Definitions.Fill.GradientAccentMediumBrushKey;
        public static readonly ResourceKey ABDefaultGreenButtonBackgroundBrushKey = Controls.Definitions.Status.GradientSuccessBaseBrushKey;
        public static readonly ResourceKey ABRolloverGreenButtonBackgroundBrushKey = Controls.Definitions.Status.GradientSuccessMediumBrushKey;
        public static readonly ResourceKey ABDisabledForegroundBrushKey = Controls.Definitions.Fill.BasicStrongBrushKey;
        public static readonly ResourceKey ABHorizontalDividerKey = Controls.Definitions.Fill.BasicStrongColorKey;
        public static readonly ResourceKey ABHorizontalDividerBrushKey = Controls.Definitions.Fill.BasicStrongBrushKey;
        public static readonly ResourceKey ABSeparatorKey = Controls.Definitions.Fill.GenericShadeLightColorKey;
        public static readonly ResourceKey ABSeparatorBrushKey = Controls.Definitions.Fill.GenericShadeLightBrushKey;
        public static readonly ResourceKey ABCommandAreaBorderBrushKey = Controls.Definitions.Stroke.BasicBaseBrushKey;
        public static readonly ResourceKey ABCommandAreaBackgroundBrushKey = Controls.Definitions.Fill.BasicSubtleBrushKey;
        /// <summary>
        /// The command text pair aliases Fill.TextActionLink keys, which appear nowhere else in
        /// this class.
        /// </summary>
        public static readonly ResourceKey ABCommandTextKey = Controls.Definitions.Fill.TextActionLinkColorKey;
        public static readonly ResourceKey ABCommandTextBrushKey = Controls.Definitions.Fill.TextActionLinkBrushKey;
        public static readonly ResourceKey ABPopupForegroundColorKey = Controls.Definitions.Fill.TextBaseColorKey;
        public static readonly ResourceKey ABPopupForegroundBrushKey = Controls.Definitions.Fill.TextBaseBrushKey;
        public static readonly ResourceKey ABDataGridColumnHeaderNormalDefaultBackgroundBrushKey = Controls.Definitions.Fill.GradientBasicStrongPlainBrushKey;
        public static readonly ResourceKey ABDataGridRowRolloverBackgroundBrushKey = Controls.Definitions.Fill.AccentLightBrushKey;
        /// <summary>
        /// ABHightlightedBrushKey and SelectedBackgroundBrushKey both alias
        /// Fill.BrandLightBrushKey. The id-free spelling of the field name only matters to code
        /// that refers to the field.
        /// </summary>
        public static readonly ResourceKey ABHightlightedBrushKey = Controls.Definitions.Fill.BrandLightBrushKey;
        public static readonly ResourceKey GlyphBrushKey = Controls.Definitions.Fill.GenericGlyphBaseBrushKey;
        public static readonly ResourceKey ButtonNormalBackgroundFillKey = Controls.Definitions.Fill.GradientBasicBaseBrushKey;
        public static readonly ResourceKey ButtonBorderKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey ABStatusPopupBorderColorKey = Controls.Definitions.Status.ErrorBaseColorKey;
        public static readonly ResourceKey ABStatusPopupBorderBrushKey = Controls.Definitions.Status.ErrorBaseBrushKey;
        public static readonly ResourceKey ABChromeAvailabilityBackgroundBrushKey = Controls.Definitions.Fill.GradientBasicMediumPlainBrushKey;
        public static readonly ResourceKey SelectedBackgroundBrushKey = Controls.Definitions.Fill.BrandLightBrushKey;
        public static readonly ResourceKey InvalidSelectedDateHighlightBrushKey = Controls.Definitions.Fill.StatusErrorBrushKey;
        public static readonly ResourceKey InvalidSelectedDateHighlightBorderBrushKey = Controls.Definitions.Stroke.StatusErrorBrushKey;
        public static readonly ResourceKey ABGradientBorderBrushKey = Controls.Definitions.Stroke.ContrastStrongBrushKey;
        /// <summary>
        /// The two path brushes take GenericShineStrong and GenericShineMedium.
        /// Fill.GenericShineMediumBrushKey is also behind both scroll-bar line keys and
        /// ABDateDisabledBrushKey.
        /// </summary>
        public static readonly ResourceKey ABPathTransparentWhiteBrushKey = Controls.Definitions.Fill.GenericShineStrongBrushKey;
        public static readonly ResourceKey ABPathSemiTransparentWhiteBrushKey = Controls.Definitions.Fill.GenericShineMediumBrushKey;
        /// <summary>
        /// This is an own key whose id is exactly "ABPathTransparenBlackBrush". A resource defined
        /// in XAML with a ComponentResourceKey must repeat that id character for character, or it
        /// will not match.
        /// </summary>
        public static readonly ResourceKey ABPathTransparenBlackBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABPathTransparenBlackBrush");
        public static readonly ResourceKey ABSeparatorBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey ABScrollBarLineBrushKey = Controls.Definitions.Fill.GenericShineMediumBrushKey;
        public static readonly ResourceKey ABDataGridScrollBarThumbLineBrushKey = Controls.Definitions.Fill.GenericShineMediumBrushKey;
        /// <summary>
        /// This own key has the id "ABBackgroundGradientStops". It sits among brush keys, but the
        /// class puts no constraint on the type of resource stored under it.
        /// </summary>
        public static readonly ResourceKey ABBackgroundGradientStopsKey = new ComponentResourceKey(typeof(CommonBrushes), "ABBackgroundGradientStops");
        /// <summary>
        /// The two icon gradient stop aliases take Fill.ContrastStrongColorKey and
        /// Fill.ContrastMediumColorKey. The blue and navy stop keys after them are own keys with
        /// their own ids.
        /// </summary>
        public static readonly ResourceKey ABIconGradientStopColorKey = Controls.Definitions.Fill.ContrastStrongColorKey;
        public static readonly ResourceKey ABIconGradientStopColor2Key = Controls.Definitions.Fill.ContrastMediumColorKey;
        public static readonly ResourceKey ABBubbleStrokeBrushKey = Controls.Definitions.Stroke.ContrastStrongBrushKey;
        public static readonly ResourceKey ABDateDisabledBrushKey = Controls.Definitions.Fill.GenericShineMediumBrushKey;
        public static readonly ResourceKey ABIconBlueGradientStopColorKey = new ComponentResourceKey(typeof(CommonBrushes), "ABIconBlueGradientStopColor");
        public static readonly ResourceKey ABIconNavyGradientStopColorKey = new ComponentResourceKey(typeof(CommonBrushes), "ABIconNavyGradientStopColor");
        public static readonly ResourceKey ABRibbonLineBrushKey = Controls.Definitions.Fill.GenericShadeLightBrushKey;
        public static readonly ResourceKey ABRibbonBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        /// <summary>
        /// The ribbon icon stop keys are all own keys. Each "2" suffix is part of the id, so
        /// "ABRibbonIconAmberGradientStopColor" and "ABRibbonIconAmberGradientStopColor2" need
        /// separate entries.
        /// </summary>
        public static readonly ResourceKey ABRibbonIconRedGradientStopColorKey = new ComponentResourceKey(typeof(CommonBrushes), "ABRibbonIconRedGradientStopColor");
        public static readonly ResourceKey ABRibbonIconAmberGradientStopColorKey = new ComponentResourceKey(typeof(CommonBrushes), "ABRibbonIconAmberGradientStopColor");
        public static readonly ResourceKey ABRibbonIconAmberGradientStopColor2Key = new ComponentResourceKey(typeof(CommonBrushes), "ABRibbonIconAmberGradientStopColor2");
        public static readonly ResourceKey ABRibbonIconGreenGradientStopColorKey = new ComponentResourceKey(typeof(CommonBrushes), "ABRibbonIconGreenGradientStopColor");
        public static readonly ResourceKey ABRibbonIconGreenGradientStopColor2Key = new ComponentResourceKey(typeof(CommonBrushes), "ABRibbonIconGreenGradientStopColor2");
        /// <summary>
        /// The bottom, left and right pane backgrounds and TabPanelBackgroundKey all alias
        /// Fill.BasicBaseBrushKey, as do PopupWindowBackgroundBrushKey and
        /// ErrorPopupBackgroundBrushKey.
        /// </summary>
        public static readonly ResourceKey TabControlNormalBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey TabControlPaneBottomNormalBackgroundKey = Controls.Definitions.Fill.BasicBaseBrushKey;
        public static readonly ResourceKey TabControlPaneLeftNormalBackgroundKey = Controls.Definitions.Fill.BasicBaseBrushKey;
        public static readonly ResourceKey TabControlPaneRightNormalBackgroundKey = Controls.Definitions.Fill.BasicBaseBrushKey;
        public static readonly ResourceKey TabPanelBackgroundKey = Controls.Definitions.Fill.BasicBaseBrushKey;
        /// <summary>
        /// The green, amber and red transport keys map to the Success, Warning and Error Base
        /// brushes of the Status class. The disconnected key comes from
        /// Fill.GenericGlyphInverseBrushKey instead.
        /// </summary>
        public static readonly ResourceKey ABTransportGreenBrushKey = Controls.Definitions.Status.SuccessBaseBrushKey;
        public static readonly ResourceKey ABTransportAmberBrushKey = Controls.Definitions.Status.WarningBaseBrushKey;
        public static readonly ResourceKey ABTransportRedBrushKey = Controls.Definitions.Status.ErrorBaseBrushKey;
        public static readonly ResourceKey ABTransportDisconnectedBrushKey = Controls.Definitions.Fill.GenericGlyphInverseBrushKey;
        /// <summary>
        /// The rafting window border and inactive title both alias Fill.BrandStrongBrushKey, and
        /// the active title aliases the gradient variant. Only the active state draws a gradient.
        /// </summary>
        public static readonly ResourceKey ABRaftingWindowBorderBrushKey = Controls.Definitions.Fill.BrandStrongBrushKey;
        public static readonly ResourceKey ABRaftingWindowContentBorderBrushKey = Controls.Definitions.Stroke.ContrastStrongBrushKey;
        public static readonly ResourceKey ABRaftingWindowTitleActiveBackgroundBrushKey = Controls.Definitions.Fill.GradientBrandStrongBrushKey;
        public static readonly ResourceKey ABRaftingWindowTitleInactiveBackgroundBrushKey = Controls.Definitions.Fill.BrandStrongBrushKey;
        public static readonly ResourceKey ABRaftingWindowButtonHoverBrushKey = Controls.Definitions.Fill.GenericShadeStrongBrushKey;
        public static readonly ResourceKey ABTabTextBoxBackgroundBrushKey = Controls.Definitions.Fill.GenericBlankBrushKey;
        public static readonly ResourceKey ABItemBorderBrushKey = Controls.Definitions.Stroke.ContrastStrongBrushKey;
        public static readonly ResourceKey ABCheckBoxBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        /// <summary>
        /// The checkbox background aliases Fill.GradientBasicBaseBrushKey, the same key as
        /// ButtonNormalBackgroundFillKey, and the tick aliases the glyph brush used by
        /// GlyphBrushKey and ABIconBrushKey.
        /// </summary>
        public static readonly ResourceKey ABCheckBoxLinearGradientBrushKey = Controls.Definitions.Fill.GradientBasicBaseBrushKey;
        public static readonly ResourceKey ABCheckBoxTickLinearGradientBrushKey = Controls.Definitions.Fill.GenericGlyphBaseBrushKey;
        public static readonly ResourceKey ABItemsMenuBackgroundBrushKey = Controls.Definitions.Fill.BasicLightBrushKey;
        public static readonly ResourceKey ABItemMenuHighlightedBrushKey = Controls.Definitions.Fill.AccentLightBrushKey;
        public static readonly ResourceKey ABDropIndicatorBorderBrushKey = Controls.Definitions.Fill.AccentBaseBrushKey;
        public static readonly ResourceKey ABDropIndicatorBackgroundBrushKey = Controls.Definitions.Fill.GenericShineLightBrushKey;
        /// <summary>
        /// The lasso background and border are own keys, so they resolve only if resources exist
        /// under these CommonBrushes ids.
        /// </summary>
        public static readonly ResourceKey ABLassoBackgroundBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLassoBackgroundBrush");
        public static readonly ResourceKey ABLassoBorderBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLassoBorderBrush");
        public static readonly ResourceKey PortletTopBarDownBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey CalendarHorizontalDivisionBrushKey = Controls.Definitions.Stroke.BasicBaseBrushKey;
        /// <summary>
        /// The InfoWindow selected glyph uses GenericGlyphBase, while the PopupWindow selected
        /// glyph further down uses GenericGlyphInverse, so the two windows draw that shape with
        /// different glyph brushes.
        /// </summary>
        public static readonly ResourceKey XShapeSelectedInfoWindowBrushKey = Controls.Definitions.Fill.GenericGlyphBaseBrushKey;
        public static readonly ResourceKey InfoWindowBackgroundBrushKey = Controls.Definitions.Fill.GradientBasicStrongPlainBrushKey;
        /// <summary>
        /// The active popup title aliases a Contrast gradient, and the inactive title aliases the
        /// plain ContrastMedium brush.
        /// </summary>
        public static readonly ResourceKey PopupWindowTitleBackgroundBrushKey = Controls.Definitions.Fill.GradientContrastStrongBrushKey;
        public static readonly ResourceKey PopupWindowTitleNotActiveBackgroundBrushKey = Controls.Definitions.Fill.ContrastMediumBrushKey;
        public static readonly ResourceKey PopupWindowBackgroundBrushKey = Controls.Definitions.Fill.BasicBaseBrushKey;
        public static readonly ResourceKey XShapeSelectedPopupWindowBrushKey = Controls.Definitions.Fill.GenericGlyphInverseBrushKey;
        public static readonly ResourceKey PopupWindowBottomPanelStrokeBrushKey = Controls.Definitions.Stroke.ContrastSubtleBrushKey;
        public static readonly ResourceKey PopupWindowBottomPanelBackgroundBrushKey = Controls.Definitions.Fill.GradientBasicStrongPlainBrushKey;
        public static readonly ResourceKey ContactControlBackgroundBrushKey = Controls.Definitions.Fill.BasicSubtleBrushKey;
        public static readonly ResourceKey ContactControlTextBrushKey = Controls.Definitions.Fill.TextBaseBrushKey;
        public static readonly ResourceKey ErrorPopupBackgroundBrushKey = Controls.Definitions.Fill.BasicBaseBrushKey;
        public static readonly ResourceKey UserPreferencesSelectedTabColorBrushKey = Controls.Definitions.Fill.BasicLightBrushKey;
        public static readonly ResourceKey UserPreferencesWindowBackgroundBrushKey = Controls.Definitions.Fill.BasicLightBrushKey;
        public static readonly ResourceKey HeaderedContentControlBorderBrushKey = Controls.Definitions.Stroke.ContrastLightBrushKey;
        public static readonly ResourceKey HeaderedContentControlHeaderBrushKey = Controls.Definitions.Fill.GradientBasicStrongPlainBrushKey;
        public static readonly ResourceKey SeparatorCheckableItemBrushKey = Controls.Definitions.Fill.GradientContrastSubtlePlainReversedBrushKey;

        /// <summary>
        /// This block declares own keys whose ids add "Brush" to the color-named ids near the top
        /// of the region, such as "ABBlack" and "ABBlackBrush". Each pair is two separate keys, so
        /// defining one resource does not satisfy both.
        /// </summary>
        public static readonly ResourceKey ABTransparentWhiteBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABTransparentWhiteBrush");
        public static readonly ResourceKey ABBlackBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABBlackBrush");
        public static readonly ResourceKey ABDarkBlueBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABDarkBlueBrush");
        public static readonly ResourceKey ABDarkGreenBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABDarkGreenBrush");
        public static readonly ResourceKey ABGreyBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABGreyBrush");
        public static readonly ResourceKey ABLightAmberBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightAmberBrush");
        public static readonly ResourceKey ABLightGrey2BrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightGrey2Brush");
        /// <summary>
        /// This is the only alias in this block. It resolves through Status.WarningLightBrushKey,
        /// so no resource under a CommonBrushes id is needed for it.
        /// </summary>
        public static readonly ResourceKey SpotBackgroundBrushKey = Controls.Definitions.Status.WarningLightBrushKey;
        public static readonly ResourceKey ABLightGreyBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightGreyBrush");
        public static readonly ResourceKey ABLightRedBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABLightRedBrush");
        /// <summary>
        /// "ABMedGreyBrush2" is its own id, separate from "ABMedGrey2" and "ABMedGreyBrush", which
        /// are declared earlier.
        /// </summary>
        public static readonly ResourceKey ABMedGreyBrush2Key = new ComponentResourceKey(typeof(CommonBrushes), "ABMedGreyBrush2");
        public static readonly ResourceKey ABMidBlueBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABMidBlueBrush");
        public static readonly ResourceKey ABRedBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABRedBrush");
        /// <summary>
        /// The id "ABWhiteSmokeBackgroundBrush" differs from "ABWhiteSmoke" in the first block, so
        /// these two keys resolve to separate resources.
        /// </summary>
        public static readonly ResourceKey ABWhiteSmokeBackgroundBrushKey = new ComponentResourceKey(typeof(CommonBrushes), "ABWhiteSmokeBackgroundBrush");
        #endregion


    }
}
