/*
 * Publishes one static catalogue of WPF ResourceKey values that styles and templates look up by
 * StaticResource or DynamicResource. Each field does one of two things. It may reuse a key taken
 * from the Fill, Stroke, Utility or Status classes, so a lookup through it returns whatever a
 * theme registers under that shared key. Or it creates a ComponentResourceKey typed on
 * CommonThemes with its own string id, which a theme dictionary must define under exactly that
 * type and id. All fields are static readonly and set in the type initializer, so the mapping
 * itself never changes at run time; only the dictionaries behind the keys do.
 */
using BrariVan.Controls.Definitions;
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// This is the class where new common theme resources can be defined and eventually
	/// be added to Ribbon, Win8 or Win7 themes.
	///
	/// First a static ResourceKey has to be defined that can then be used in the Ribbon/Win8/Win7 themes as StaticResource
	/// or DynamicResource. Internally this static ResourceKey will reference a value defined in a simple name:value
	/// dictionary (e.g. Ribbon.xaml) so that each theme can reference some 'well known key', while giving different
	/// values. The indirection using the ThemeXXXX.xamls is needed for backward compatibility to our previous theming
	/// approach, but also to support dynamic re-theming.
	///
	/// </summary>
	public static class CommonThemes
	{
		// used to resolve Raft layout resources as there can be 2 Rafts in the application
		public static readonly ResourceKey RaftingWindowContentBorderThicknessKey = new ComponentResourceKey(typeof(CommonThemes), "RaftingWindowContentBorderThickness");

		/// <summary>
		/// An alias holds the very key of its source, so whatever a theme puts under
		/// Fill.ContrastMediumBrushKey also appears here and in DashboardBackgroundColorBrushKey
		/// further down. Giving one of them its own value means replacing the alias with a new
		/// ComponentResourceKey.
		/// </summary>
		public static readonly ResourceKey DashboardBackgroundBrushKey = Fill.ContrastMediumBrushKey;

		/// <summary>
		/// ComponentResourceKey compares by its type and string id, so an entry keyed with
		/// CommonThemes and "RibbonTabItemsSeparator" matches this field. A spelling difference in
		/// either part leaves the lookup without a match.
		/// </summary>
		public static readonly ResourceKey RibbonTabItemsSeparatorKey = new ComponentResourceKey(typeof(CommonThemes), "RibbonTabItemsSeparator");

		/// <summary>
		/// Normal and inverted label text point at two different text keys, so they only look alike
		/// if a theme gives both keys the same brush.
		/// </summary>
		public static readonly ResourceKey ABLabelTextForegroundKey = Fill.TextBaseBrushKey;
		public static readonly ResourceKey ABLabelTextInvertedForegroundKey = Fill.TextInverseBrushKey;

		/// <summary>
		/// Styles have no shared palette key to borrow, so each style key here gets its own id and
		/// every theme that uses it must supply the Style.
		/// </summary>
		public static readonly ResourceKey ABCaptionDropShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ABCaptionDropShadowStyle");

		//Ribbon theme

		public static readonly ResourceKey ABRibbonTabHoverBrushKey = Fill.GradientBasicBasePlainBrushKey;
		public static readonly ResourceKey ABRibbonBackgroundBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		/// <summary>
		/// Selected ribbon background and tab items background share Fill.BasicBaseBrushKey, as do
		/// ScrollViewerBackgroundBrushKey and PortletBackgroundBrushKey, so changing that one entry
		/// recolours all four.
		/// </summary>
		public static readonly ResourceKey ABRibbonSelectedBackgroundBrushKey = Fill.BasicBaseBrushKey;
		public static readonly ResourceKey ABRibbonTabItemsBackgroundBrushKey = Fill.BasicBaseBrushKey;

		/// <summary>
		/// This shade and shine pair of light keys is the same pair SeparatorLine1BrushKey and
		/// SeparatorLine2BrushKey use.
		/// </summary>
		public static readonly ResourceKey ABRibbonTabBackgroundBrushKey = Fill.GenericShadeLightBrushKey;
		public static readonly ResourceKey ABRibbonTabBorderBrushKey = Fill.GenericShineLightBrushKey;

		/// <summary>
		/// ABTabButtonHoverBackgroundBrushKey reuses this key, so a selected tab item and a hovered
		/// tab button draw with one resource.
		/// </summary>
		public static readonly ResourceKey ABTabItemSelectedBackgroundBrushKey = Fill.GradientBasicStrongPlainReversedBrushKey;
		/// <summary>
		/// These three stripe keys are the only fields that borrow from Utility rather than Fill,
		/// Stroke or Status.
		/// </summary>
		public static readonly ResourceKey ABTabInactiveStripeBrushKey = Utility.GradientShadeLightReversedBrushKey;
		public static readonly ResourceKey ABTopTabInactiveStripeBrushKey = Utility.GradientShadeMediumBrushKey;
		public static readonly ResourceKey ABTabFaderStripeBrushKey = Utility.GradientShadeStrongBrushKey;
		/// <summary>
		/// The inactive tab item background and ABTabButtonBackgroundBrushKey resolve to the same
		/// key.
		/// </summary>
		public static readonly ResourceKey ABTabItemInactiveBackgroundBrushKey = Fill.GradientContrastBasePlainReversedBrushKey;
		public static readonly ResourceKey ABTabItemInactiveDropShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabItemInactiveDropShadowStyle");
		/// <summary>
		/// The plain tab button border takes the strong contrast stroke while the top variant takes
		/// the light one, so the two can differ under a single theme.
		/// </summary>
		public static readonly ResourceKey ABTabButtonBorderBrushKey = Stroke.ContrastStrongBrushKey;
		public static readonly ResourceKey ABTopTabButtonBorderBrushKey = Stroke.ContrastLightBrushKey;
		/// <summary>
		/// Border thickness is not a brush and has no palette key, so the plain and top variants
		/// each get an id that every theme must define.
		/// </summary>
		public static readonly ResourceKey ABTabButtonBorderThicknessKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabButtonBorderThickness");
		public static readonly ResourceKey ABTopTabButtonBorderThicknessKey = new ComponentResourceKey(typeof(CommonThemes), "ABTopTabButtonBorderThickness");
		public static readonly ResourceKey ABTabButtonBackgroundBrushKey = Fill.GradientContrastBasePlainReversedBrushKey;
		public static readonly ResourceKey ABTopTabButtonBackgroundBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		public static readonly ResourceKey ABTabButtonHoverBackgroundBrushKey = Fill.GradientBasicStrongPlainReversedBrushKey;
		/// <summary>
		/// The top tab button uses Fill.GradientBasicStrongPlainBrushKey for both normal and hover
		/// background, so these two keys alone produce no hover change.
		/// </summary>
		public static readonly ResourceKey ABTopTabButtonHoverBackgroundBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		/// <summary>
		/// Likewise the top tab button hover border equals its normal border,
		/// Stroke.ContrastLightBrushKey.
		/// </summary>
		public static readonly ResourceKey ABTopTabButtonHoverBorderBrushKey = Stroke.ContrastLightBrushKey;
		/// <summary>
		/// All four tab icon foreground keys here resolve to Fill.GenericGlyphBaseBrushKey, so
		/// inactive and hover icons share one brush unless a key is split off.
		/// </summary>
		public static readonly ResourceKey ABTabButtonIconInactiveForegroundBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey ABTopTabButtonIconInactiveForegroundBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey ABTabButtonIconHoverForegroundBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey ABTopTabButtonIconHoverForegroundBrushKey = Fill.GenericGlyphBaseBrushKey;
		/// <summary>
		/// Opacity and the hover drop shadow are per-theme values rather than aliases, so a theme
		/// lacking them leaves the lookup unresolved.
		/// </summary>
		public static readonly ResourceKey ABTabButtonIconOpacityKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabButtonIconOpacity");
		public static readonly ResourceKey ABTabButtonIconHoverDropShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabButtonIconHoverDropShadowStyle");
		/// <summary>
		/// Header height and button width and height are per-theme ids, letting each theme size tab
		/// headers on its own.
		/// </summary>
		public static readonly ResourceKey ABTabHeaderHeightKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabHeaderHeight");
		public static readonly ResourceKey ABTabButtonHeightKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabButtonHeight");
		public static readonly ResourceKey ABTabButtonWidthKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabButtonWidth");
		public static readonly ResourceKey ABTabControlBackgroundBrushKey = Fill.GradientContrastLightPlainBrushKey;

		public static readonly ResourceKey ABTabControlExpandedBackgroundBrushKey = Fill.ContrastSubtleBrushKey;
		/// <summary>
		/// The expanded separator shadow gradient has its own id, while the expanded background
		/// just above borrows Fill.ContrastSubtleBrushKey.
		/// </summary>
		public static readonly ResourceKey ABTabControlExpandedSeparatorShadowGradientKey = new ComponentResourceKey(typeof(CommonThemes), "ABTabControlExpandedSeparatorShadowGradient");

		/// <summary>
		/// Thumb stroke keys step light, medium, strong through the Stroke contrast keys for
		/// normal, hover and pressed.
		/// </summary>
		public static readonly ResourceKey ScrollBarThumbStrokeNormalBrushKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey ScrollBarThumbStrokeHoverBrushKey = Stroke.ContrastMediumBrushKey;
		public static readonly ResourceKey ScrollBarThumbStrokeDownBrushKey = Stroke.ContrastStrongBrushKey;
		/// <summary>
		/// Thumb fills follow the same light, medium, strong order in Fill. The vertical and
		/// horizontal sets are identical, so both orientations look alike unless split.
		/// </summary>
		public static readonly ResourceKey ScrollBarVerticalThumbBackgroundNormalBrushKey = Fill.ContrastLightBrushKey;
		public static readonly ResourceKey ScrollBarVerticalThumbBackgroundHoverBrushKey = Fill.ContrastMediumBrushKey;
		public static readonly ResourceKey ScrollBarVerticalThumbBackgroundDownBrushKey = Fill.ContrastStrongBrushKey;
		public static readonly ResourceKey ScrollBarHorizontalThumbBackgroundNormalBrushKey = Fill.ContrastLightBrushKey;
		public static readonly ResourceKey ScrollBarHorizontalThumbBackgroundHoverBrushKey = Fill.ContrastMediumBrushKey;
		public static readonly ResourceKey ScrollBarHorizontalThumbBackgroundDownBrushKey = Fill.ContrastStrongBrushKey;
		public static readonly ResourceKey ScrollBarBackgroundBrushKey = Fill.BasicStrongBrushKey;
		/// <summary>
		/// Stroke.AccentStrongBrushKey also backs ribbon button hover border, active combo box
		/// border, primary button border and hover background, secondary button hover border and
		/// the toggle hover border.
		/// </summary>
		public static readonly ResourceKey ScrollBarLineButtonFillBrushKey = Stroke.AccentStrongBrushKey;
		/// <summary>
		/// Normal and pressed thumb shadows are separate style ids, so a theme can drop or change
		/// one without the other.
		/// </summary>
		public static readonly ResourceKey ScrollBarThumbNormalShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ScrollBarThumbNormalShadowStyle");
		public static readonly ResourceKey ScrollBarThumbDownShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ScrollBarThumbDownShadowStyle");
		public static readonly ResourceKey ScrollViewerBackgroundBrushKey = Fill.BasicBaseBrushKey;
		/// <summary>
		/// Ribbon buttons take an accent stroke and light accent gradient on hover, and a contrast
		/// stroke with a reversed basic gradient when pressed.
		/// </summary>
		public static readonly ResourceKey RibbonButtonBorderHoverBrushKey = Stroke.AccentStrongBrushKey;
		public static readonly ResourceKey RibbonButtonBackgroundHoverBrushKey = Fill.GradientAccentLightBrushKey;
		public static readonly ResourceKey RibbonButtonBorderDownBrushKey = Stroke.ContrastBaseBrushKey;
		public static readonly ResourceKey RibbonButtonBackgroundDownBrushKey = Fill.GradientBasicBasePlainReversedBrushKey;
		public static readonly ResourceKey RibbonButtonBackgroundHoverShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "RibbonButtonBackgroundHoverShadowStyle");
		public static readonly ResourceKey RibbonButtonBackgroundDownShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "RibbonButtonBackgroundDownShadowStyle");
		/// <summary>
		/// Normal and hover-or-pressed ribbon shapes share one glyph brush; only the two shadow
		/// styles below tell the states apart.
		/// </summary>
		public static readonly ResourceKey RibbonShapeNormalBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey RibbonShapeHoverDownBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey RibbonShapeNormalShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "RibbonShapeNormalShadowStyle");
		public static readonly ResourceKey RibbonShapeHoverDownShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "RibbonShapeHoverDownShadowStyle");
		public static readonly ResourceKey ComboBoxBackgroundActiveBrushKey = Fill.GenericBlankBrushKey;
		public static readonly ResourceKey ComboBoxBorderActiveBrushKey = Stroke.AccentStrongBrushKey;
		/// <summary>
		/// Plain and flat combo box backgrounds share Fill.GradientBasicBaseBrushKey, the same key
		/// used for inactive buttons, secondary buttons and toggle normal backgrounds.
		/// </summary>
		public static readonly ResourceKey ComboBoxBackgroundBrushKey = Fill.GradientBasicBaseBrushKey;
		public static readonly ResourceKey ComboBoxFlatBackgroundBrushKey = Fill.GradientBasicBaseBrushKey;
		public static readonly ResourceKey ComboBoxBorderBrushKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey ComboBoxBorderErrorBrushKey = Stroke.StatusErrorBrushKey;
		/// <summary>
		/// This is the only field drawn from Status, and it sits apart from the TextBox error
		/// background, which uses Fill.StatusErrorBrushKey.
		/// </summary>
		public static readonly ResourceKey ComboBoxEditBorderBackgroundErrorBrushKey = Status.ErrorLightBrushKey;
		public static readonly ResourceKey ComboBoxArrowBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey ComboBoxActiveArrowBrushKey = Fill.GenericGlyphBaseBrushKey;
		public static readonly ResourceKey ComboBoxPopupBackgroundBrushKey = Fill.BasicLightBrushKey;
		public static readonly ResourceKey ComboBoxPopupSelectedItemBackgroundBrushKey = Fill.AccentBaseBrushKey;
		public static readonly ResourceKey ComboBoxForegroundBrushKey = Fill.TextBaseBrushKey;
		/// <summary>
		/// The disabled foreground resolves to the same text key as the normal foreground.
		/// </summary>
		public static readonly ResourceKey ComboBoxDisabledForegroundBrushKey = Fill.TextBaseBrushKey;
		public static readonly ResourceKey ComboBoxEditBorderBackgroundBrushKey = Fill.GenericBlankBrushKey;
		public static readonly ResourceKey ComboBoxMainBorderDropShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ComboBoxMainBorderDropShadowStyle");
		public static readonly ResourceKey DataGridHeaderBorderShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "DataGridHeaderBorderShadowStyle");
		/// <summary>
		/// The ribbon items separator uses an id distinct from the ribbon tab items separator, so
		/// the two can be styled apart.
		/// </summary>
		public static readonly ResourceKey RibbonItemsSeparatorKey = new ComponentResourceKey(typeof(CommonThemes), "RibbonItemsSeparator");
		public static readonly ResourceKey SeparatorLine1BrushKey = Fill.GenericShadeLightBrushKey;
		public static readonly ResourceKey SeparatorLine2BrushKey = Fill.GenericShineLightBrushKey;
		/// <summary>
		/// The light icon brush has its own id rather than an alias, so every theme that uses it
		/// must define it.
		/// </summary>
		public static readonly ResourceKey ThemeLightIconBrushKey = new ComponentResourceKey(typeof(CommonThemes), "ThemeLightIconBrush");

		//Windows 8 theme

		public static readonly ResourceKey PortletHeaderInactiveBackgroundBrushKey = Fill.ContrastBaseBrushKey;
		/// <summary>
		/// The active portlet header differs from the inactive one, but the top borders just below
		/// share one shine key in both states.
		/// </summary>
		public static readonly ResourceKey PortletHeaderActiveBackgroundBrushKey = Fill.GradientContrastMediumBrushKey;
		public static readonly ResourceKey PortletTopInactiveBorderBrushKey = Fill.GenericShineMediumBrushKey;
		public static readonly ResourceKey PortletTopActiveBorderBrushKey = Fill.GenericShineMediumBrushKey;
		public static readonly ResourceKey PortletBackgroundBrushKey = Fill.BasicBaseBrushKey;
		public static readonly ResourceKey PortletBorderBrushKey = Stroke.ContrastStrongBrushKey;
		/// <summary>
		/// Icon and resize opacities for portlets are per-theme ids.
		/// </summary>
		public static readonly ResourceKey ABPortletButtonIconShapeOpacityKey = new ComponentResourceKey(typeof(CommonThemes), "ABPortletButtonIconShapeOpacity");
		public static readonly ResourceKey ABPortletResizeIconShapeOpacityKey = new ComponentResourceKey(typeof(CommonThemes), "ABPortletResizeIconShapeOpacity");
		public static readonly ResourceKey TextBoxForegroundNormalBrushKey = Fill.TextBaseBrushKey;
		public static readonly ResourceKey TextBoxBackgroundNormalBrushKey = Fill.GenericBlankBrushKey;
		public static readonly ResourceKey TextBoxBorderNormalBrushKey = Stroke.ContrastLightBrushKey;
		/// <summary>
		/// TextBox error fill and border come from the Fill and Stroke status error keys; the
		/// strike line of data grid rows reuses the stroke one.
		/// </summary>
		public static readonly ResourceKey TextBoxBackgroundErrorBrushKey = Fill.StatusErrorBrushKey;
		public static readonly ResourceKey TextBoxBorderErrorBrushKey = Stroke.StatusErrorBrushKey;
		public static readonly ResourceKey DataGridHeaderNormalBrushKey = Fill.GradientBasicBasePlainBrushKey;
		public static readonly ResourceKey DataGridHeaderHoverBrushKey = Fill.GradientAccentLightPlainBrushKey;
		public static readonly ResourceKey DataGridHeaderBorderBrushKey = Stroke.BasicStrongBrushKey;
		public static readonly ResourceKey DataGridRowBackgroundBrushKey = Fill.GenericBlankBrushKey;
		public static readonly ResourceKey DataGridAlternatingRowBackgroundBrushKey = Fill.BasicSubtleBrushKey;
		public static readonly ResourceKey DataGridRowSelectedBackgroundBrushKey = Fill.AccentLightBrushKey;
		/// <summary>
		/// This aliases a colour key rather than a brush key, so a consumer receives whatever
		/// Fill.AccentLightColorKey maps to.
		/// </summary>
		public static readonly ResourceKey DataGridHighlightColumnColorKey = Fill.AccentLightColorKey;
		public static readonly ResourceKey DataGridRowSelectedBorderBrushKey = Fill.AccentStrongBrushKey;
		public static readonly ResourceKey DataGridRowVerticalBorderBrushKey = Stroke.BasicSubtleBrushKey;
		public static readonly ResourceKey DataGridRowHorizontalBorderBrushKey = Stroke.BasicLightBrushKey;
		public static readonly ResourceKey DataGridRowStrikeLineBrushKey = Stroke.StatusErrorBrushKey;
		public static readonly ResourceKey PortletBottomBarBorderBrushKey = Stroke.ContrastLightBrushKey;
		/// <summary>
		/// Up and down top bar borders use the medium and light shine keys, while the top and
		/// bottom bar backgrounds share one gradient key.
		/// </summary>
		public static readonly ResourceKey PortletTopBarUpBorderBrushKey = Fill.GenericShineMediumBrushKey;
		public static readonly ResourceKey PortletTopBarDownBorderBrushKey = Fill.GenericShineLightBrushKey;
		public static readonly ResourceKey PortletBottomBarBackgroundBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		public static readonly ResourceKey PortletTopBarBackgroundBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		public static readonly ResourceKey ButtonInactiveBackgroundBrushKey = Fill.GradientBasicBaseBrushKey;
		public static readonly ResourceKey ButtonInactiveBorderBrushKey = Stroke.ContrastLightBrushKey;
		/// <summary>
		/// Radio buttons get three thickness ids, one each for the first, middle and last button,
		/// and each theme must define all three.
		/// </summary>
		public static readonly ResourceKey RadioButtonFirstThicknessKey = new ComponentResourceKey(typeof(CommonThemes), "RadioButtonFirstThickness");
		public static readonly ResourceKey RadioButtonMiddleThicknessKey = new ComponentResourceKey(typeof(CommonThemes), "RadioButtonMiddleThickness");
		public static readonly ResourceKey RadioButtonLastThicknessKey = new ComponentResourceKey(typeof(CommonThemes), "RadioButtonLastThickness");
		public static readonly ResourceKey RadioButtonSelectedTextShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "RadioButtonSelectedTextShadowStyle");
		public static readonly ResourceKey RadioButtonSelectedInnerBorderInnerShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "RadioButtonSelectedInnerBorderInnerShadowStyle");
		/// <summary>
		/// Each vertical separator line has its own id, unlike the horizontal separator lines,
		/// which alias Fill keys.
		/// </summary>
		public static readonly ResourceKey BarVerticalSeparatorLine1Key = new ComponentResourceKey(typeof(CommonThemes), "BarVerticalSeparatorLine1");
		public static readonly ResourceKey BarVerticalSeparatorLine2Key = new ComponentResourceKey(typeof(CommonThemes), "BarVerticalSeparatorLine2");
		/// <summary>
		/// An item control row changes only its background when highlighted; the outer and inner
		/// borders stay on fixed keys.
		/// </summary>
		public static readonly ResourceKey ItemControlRowBackgroundBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		public static readonly ResourceKey ItemControlRowHighlightedBackgroundBrushKey = Fill.GradientAccentBasePlainBrushKey;
		public static readonly ResourceKey ItemControlRowBorderBrushKey = Stroke.ContrastMediumBrushKey;
		public static readonly ResourceKey ItemControlRowInnerBorderBrushKey = Fill.GenericShineSubtleBrushKey;
		/// <summary>
		/// Primary buttons combine an accent border and gradient with three shadow styles: normal
		/// drop, inner and pressed inner.
		/// </summary>
		public static readonly ResourceKey PrimaryButtonBorderBrushKey = Stroke.AccentStrongBrushKey;
		public static readonly ResourceKey PrimaryButtonBackgroundBrushKey = Fill.GradientAccentStrongBrushKey;
		public static readonly ResourceKey PrimaryButtonHoverBackgroundBrushKey = Stroke.AccentStrongBrushKey;
		public static readonly ResourceKey PrimaryButtonNormalDropShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "PrimaryButtonNormalDropShadowStyle");
		public static readonly ResourceKey PrimaryButtonInnerShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "PrimaryButtonInnerShadowStyle");
		public static readonly ResourceKey PrimaryButtonPressedInnerShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "PrimaryButtonPressedInnerShadowStyle");
		/// <summary>
		/// Secondary buttons switch both border and background on hover, from contrast and basic
		/// keys to accent ones.
		/// </summary>
		public static readonly ResourceKey SecondaryButtonBorderBrushKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey SecondaryButtonHoverBorderBrushKey = Stroke.AccentStrongBrushKey;
		public static readonly ResourceKey SecondaryButtonBackgroundBrushKey = Fill.GradientBasicBaseBrushKey;
		public static readonly ResourceKey SecondaryButtonHoverBackgroundBrushKey = Fill.GradientAccentLightBrushKey;
		/// <summary>
		/// The checked border borrows a Fill gradient key, and the checked inner shadow is a
		/// per-theme style.
		/// </summary>
		public static readonly ResourceKey IconButtonCheckedBorderBrushKey = Fill.GradientBasicBasePlainReversedBrushKey;
		public static readonly ResourceKey IconButtonCheckedInnerShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "IconButtonCheckedInnerShadowStyle");
		public static readonly ResourceKey DashboardBackgroundColorBrushKey = Fill.ContrastMediumBrushKey;
		/// <summary>
		/// The two dashboard shape opacity brushes are per-theme ids, unlike the background keys
		/// that alias Fill.ContrastMediumBrushKey.
		/// </summary>
		public static readonly ResourceKey DashboardShape1OpacityBrushKey = new ComponentResourceKey(typeof(CommonThemes), "DashboardShape1OpacityBrush");
		public static readonly ResourceKey DashboardShape2OpacityBrushKey = new ComponentResourceKey(typeof(CommonThemes), "DashboardShape2OpacityBrush");
		/// <summary>
		/// The border and background keys named Pimp differ between normal and hover, while
		/// ToggleButtonBackgroundNormalBrushKey is a separate blank fill with its own inner shadow.
		/// </summary>
		public static readonly ResourceKey ToggleButtonBorderPimpNormalBrushKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey ToggleButtonBorderPimpHoverBrushKey = Stroke.AccentStrongBrushKey;
		public static readonly ResourceKey ToggleButtonBackgroundNormalBrushKey = Fill.GenericBlankBrushKey;
		public static readonly ResourceKey ToggleButtonBackgroundPimpNormalBrushKey = Fill.GradientBasicBaseBrushKey;
		public static readonly ResourceKey ToggleButtonBackgroundPimpHoverBrushKey = Fill.GradientAccentLightBrushKey;
		public static readonly ResourceKey ToggleButtonPimpInnerShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ToggleButtonPimpInnerShadowStyle");
		public static readonly ResourceKey ToggleButtonInnerShadowStyleKey = new ComponentResourceKey(typeof(CommonThemes), "ToggleButtonInnerShadowStyle");
		public static readonly ResourceKey BusyIndicatorBackgroundBrushKey = Fill.GradientBasicStrongBrushKey;
		/// <summary>
		/// Both waiting indicator brushes are per-theme ids, so a theme must define both for the
		/// indicator to resolve.
		/// </summary>
		public static readonly ResourceKey WaitingIndicatorBrush1Key = new ComponentResourceKey(typeof(CommonThemes), "WaitingIndicatorBrush1");
		public static readonly ResourceKey WaitingIndicatorBrush2Key = new ComponentResourceKey(typeof(CommonThemes), "WaitingIndicatorBrush2");

		public static readonly ResourceKey PortletPlaceHolderForegroundBrushKey = Fill.TextBaseBrushKey;

		/// <summary>
		/// The status panel background and bottom separator use the subtle and strong ends of the
		/// Fill contrast keys.
		/// </summary>
		public static readonly ResourceKey StandaloneContainerBottomPanelSeparatorBrushKey = Fill.ContrastStrongBrushKey;
		public static readonly ResourceKey StandaloneContainerStatusPanelBackgroundBrushKey = Fill.ContrastSubtleBrushKey;
		public static readonly ResourceKey TabContentBackgroundBrushKey = Fill.BasicLightBrushKey;

		/// <summary>
		/// Selected tabs and tab content both resolve to Fill.BasicLightBrushKey.
		/// </summary>
		public static readonly ResourceKey TabSelectedBrushKey = Fill.BasicLightBrushKey;
		/// <summary>
		/// The unselected border, tab outline and expanded vertical line all share
		/// Stroke.ContrastLightBrushKey.
		/// </summary>
		public static readonly ResourceKey TabNotSelectedBorderKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey TabNotSelectedBrushKey = Fill.GradientBasicStrongPlainBrushKey;
		public static readonly ResourceKey TabOutlineBorderKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey TabControlExpandedVerticalLineBrushKey = Stroke.ContrastLightBrushKey;
		public static readonly ResourceKey TabItemShadowKey = new ComponentResourceKey(typeof(CommonThemes), "TabItemShadow");

		/// <summary>
		/// This has its own id, so each theme sets its value, whose type is not fixed here.
		/// </summary>
		public static readonly ResourceKey VisibilityCollapsedInDayThemeKey = new ComponentResourceKey(typeof(CommonThemes), "VisibilityCollapsedInDayTheme");
	}
}
