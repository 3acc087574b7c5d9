/*
 * Defines attached dependency properties that carry styles, brushes and a transform on a scroll
 * bar, scroll viewer or other element. It also defines static resource keys that XAML uses to find
 * scroll bar styles and brushes. A value set through a Set method is stored on that element by the
 * dependency property system, and a template element reads it back through the matching Get method
 * or a binding to the attached property. The class keeps no state of its own and needs no call
 * order: a Get before any Set returns null. Some keys are new component keys, while others reuse
 * keys owned by CommonThemes or Definitions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Attached properties let a template read styles and brushes set on the ScrollViewer or
	/// ScrollBar, and resource keys name the styles in CommonScrollBars.xaml.
	/// </summary>
	public static class CommonScrollBars
	{
		// attached properties
		public static readonly DependencyProperty ScrollBarStyleProperty
			= DependencyProperty.RegisterAttached("ScrollBarStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// Every attached property defaults to null, so a template binding to one that is unset
		/// gets null unless it supplies a fallback.
		/// </summary>
		public static readonly DependencyProperty ScrollBarBackgroundProperty
			= DependencyProperty.RegisterAttached("ScrollBarBackground", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// Like the two above, this is registered with only a null default and no change callback
		/// or inheritance option. Setting it does nothing by itself: the value matters only where a
		/// style or template reads it, and child elements do not receive it.
		/// </summary>
		public static readonly DependencyProperty ScrollBarButtonStyleProperty
			= DependencyProperty.RegisterAttached("ScrollBarButtonStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// The line button brushes form a normal and hover pair. A template that switches between
		/// them on mouse-over needs both set, or the unset one reads as null.
		/// </summary>
		public static readonly DependencyProperty ScrollBarLineButtonBackgroundNormalBrushProperty
			= DependencyProperty.RegisterAttached("ScrollBarLineButtonBackgroundNormalBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ScrollBarLineButtonBackgroundHoverBrushProperty
			= DependencyProperty.RegisterAttached("ScrollBarLineButtonBackgroundHoverBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// Assigning a Style here checks only that the value is a Style, not its TargetType. A
		/// style whose target type does not match fails when it is applied to an element, not when
		/// it is stored.
		/// </summary>
		public static readonly DependencyProperty HorizontalThumbStyleProperty
			= DependencyProperty.RegisterAttached("HorizontalThumbStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty VerticalThumbStyleProperty
			= DependencyProperty.RegisterAttached("VerticalThumbStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// Typed as Transform, so any subclass can be stored, such as a rotate, scale or group
		/// transform.
		/// </summary>
		public static readonly DependencyProperty ThumbContentLayoutTransformProperty
			= DependencyProperty.RegisterAttached("ThumbContentLayoutTransform", typeof(Transform), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// The thumb has six brush properties: background and border, each in normal, hover and
		/// pressed states. Each state can therefore change fill and outline independently.
		/// </summary>
		public static readonly DependencyProperty ThumbBackgroundHoverBrushProperty
			= DependencyProperty.RegisterAttached("ThumbBackgroundHoverBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbBorderHoverBrushProperty
			= DependencyProperty.RegisterAttached("ThumbBorderHoverBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbBackgroundPressedBrushProperty
			= DependencyProperty.RegisterAttached("ThumbBackgroundPressedBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbBorderPressedBrushProperty
			= DependencyProperty.RegisterAttached("ThumbBorderPressedBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbBackgroundNormalBrushProperty
			= DependencyProperty.RegisterAttached("ThumbBackgroundNormalBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbBorderNormalBrushProperty
			= DependencyProperty.RegisterAttached("ThumbBorderNormalBrush", typeof(Brush), typeof(CommonScrollBars), new PropertyMetadata(null));
		/// <summary>
		/// The three glow shadow chrome properties follow the same normal, hover and pressed split
		/// as the thumb brushes, but hold whole Style objects rather than brushes.
		/// </summary>
		public static readonly DependencyProperty ThumbGlowShadowChromeNormalStyleProperty
			= DependencyProperty.RegisterAttached("ThumbGlowShadowChromeNormalStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbGlowShadowChromeHoverStyleProperty
			= DependencyProperty.RegisterAttached("ThumbGlowShadowChromeHoverStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));
		public static readonly DependencyProperty ThumbGlowShadowChromePressedStyleProperty
			= DependencyProperty.RegisterAttached("ThumbGlowShadowChromePressedStyle", typeof(Style), typeof(CommonScrollBars), new PropertyMetadata(null));

		// CommonScrollBars.xaml
		public static readonly ResourceKey ScrollBarVerticalThumbKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ScrollBarVerticalThumb");
		/// <summary>
		/// Each ComponentResourceKey pairs the CommonScrollBars type with a string id, and two keys
		/// are equal only when both match. The type also decides which assembly's theme
		/// dictionaries are searched, so XAML must name this type and the exact id to reach the
		/// same resource.
		/// </summary>
		public static readonly ResourceKey ScrollBarHorizontalThumbKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ScrollBarHorizontalThumb");
		public static readonly ResourceKey ComboboxPopupScrollBarKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ComboboxPopupScrollBar");
		public static readonly ResourceKey SlimScrollBarKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "SlimScrollBar");
		/// <summary>
		/// Ids contain an underscore that the field names drop; the id is what XAML matches.
		/// </summary>
		public static readonly ResourceKey DataGridScrollBarVerticalThumbKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "DataGridScrollBar_VerticalThumb");
		public static readonly ResourceKey DataGridScrollBarHorizontalThumbKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "DataGridScrollBar_HorizontalThumb");
		/// <summary>
		/// Viewer keys exist for the Medium, NoBar and Slim variants, while bar keys exist only for
		/// Slim and Medium.
		/// </summary>
		public static readonly ResourceKey MediumScrollBarKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "MediumScrollBar");
		public static readonly ResourceKey MediumScrollViewerKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "MediumScrollViewer");
		public static readonly ResourceKey NoBarScrollViewerKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "NoBarScrollViewer");
		public static readonly ResourceKey SlimScrollViewerKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "SlimScrollViewer");
		public static readonly ResourceKey ScrollBarLinePathKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ScrollBarLinePath");
		/// <summary>
		/// Here too the id keeps an underscore the field name lacks, and that id is the string a
		/// lookup must match.
		/// </summary>
		public static readonly ResourceKey ScrollBarTrackRepeaterKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ScrollBar_TrackRepeater");
		public static readonly ResourceKey VerticalScrollBarPageButtonKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "VerticalScrollBarPageButton");
		/// <summary>
		/// The id ends in "Key", unlike most ids here; XAML lookups must use this exact string.
		/// </summary>
		public static readonly ResourceKey ScrollBarThumbNormalShadowStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ScrollBarThumbNormalShadowStyleKey");
		/// <summary>
		/// Aliases to the theme key rather than new keys, so a lookup through either class finds
		/// the same theme brush.
		/// </summary>
		public static readonly ResourceKey ScrollBarVerticalThumbBackgroundNormalBrushKey = CommonThemes.ScrollBarVerticalThumbBackgroundNormalBrushKey;
		/// <summary>
		/// Like the vertical key above, this copies a CommonThemes key when this class is
		/// initialized. Background keys are split by vertical and horizontal orientation in each
		/// state, while one stroke key serves both orientations.
		/// </summary>
		public static readonly ResourceKey ScrollBarHorizontalThumbBackgroundNormalBrushKey = CommonThemes.ScrollBarHorizontalThumbBackgroundNormalBrushKey;
		public static readonly ResourceKey ScrollBarThumbStrokeNormalBrushKey = CommonThemes.ScrollBarThumbStrokeNormalBrushKey;
		public static readonly ResourceKey ScrollBarVerticalThumbBackgroundHoverBrushKey = CommonThemes.ScrollBarVerticalThumbBackgroundHoverBrushKey;
		public static readonly ResourceKey ScrollBarHorizontalThumbBackgroundHoverBrushKey = CommonThemes.ScrollBarHorizontalThumbBackgroundHoverBrushKey;
		/// <summary>
		/// The Down keys are the pressed-state counterparts; like normal and hover, they come in a
		/// vertical and a horizontal variant.
		/// </summary>
		public static readonly ResourceKey ScrollBarVerticalThumbBackgroundDownBrushKey = CommonThemes.ScrollBarVerticalThumbBackgroundDownBrushKey;
		public static readonly ResourceKey ScrollBarHorizontalThumbBackgroundDownBrushKey = CommonThemes.ScrollBarHorizontalThumbBackgroundDownBrushKey;
		/// <summary>
		/// Hover and pressed stroke keys point to the general stroke definitions, not to theme
		/// keys, so changing them changes every control that uses those strokes.
		/// </summary>
		public static readonly ResourceKey ScrollBarThumbStrokeHoverBrushKey = Definitions.Stroke.ContrastMediumBrushKey;
		public static readonly ResourceKey ScrollBarThumbStrokeDownBrushKey = Definitions.Stroke.ContrastStrongBrushKey;
		/// <summary>
		/// The pressed-state shadow id also ends in "Key", matching the normal-state shadow id,
		/// while the pressed brush keys above are aliases instead.
		/// </summary>
		public static readonly ResourceKey ScrollBarThumbDownShadowStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "ScrollBarThumbDownShadowStyleKey");
		/// <summary>
		/// The scroll bar background shares the basic strong fill key with other controls.
		/// </summary>
		public static readonly ResourceKey ScrollBarBackgroundBrushKey = Definitions.Fill.BasicStrongBrushKey;
		public static readonly ResourceKey DataGridScrollBarThumbPathStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "DataGridScrollBar_ThumbPathStyle");
		/// <summary>
		/// Like the other DataGrid entries, this id uses the underscore form that the field name
		/// drops.
		/// </summary>
		public static readonly ResourceKey DataGridScrollBarLineRightButtonKey = new System.Windows.ComponentResourceKey(typeof (CommonScrollBars), "DataGridScrollBar_LineRightButton");

		#region attached properties methods
		/// <summary>
		/// The getter and setter take a ScrollViewer, so in XAML this property can only be attached
		/// to ScrollViewer elements.
		/// </summary>
		public static void SetScrollBarStyle(System.Windows.Controls.ScrollViewer element, Style value)
		{
			// SetValue stores a local value, which outranks values from style setters and
			// triggers. Passing null stores a local null that still overrides a style setter;
			// ClearValue, not Set with null, returns the property to unset. A null element throws
			// before anything is stored.
			element.SetValue(ScrollBarStyleProperty, value);
		}

		public static Style GetScrollBarStyle(System.Windows.Controls.ScrollViewer element)
		{
			// GetValue returns the effective value after precedence, so the result may come from a
			// style setter and not only from SetScrollBarStyle. When the property is unset, the
			// null default passes through the cast.
			return (Style)element.GetValue(ScrollBarStyleProperty);
		}

		/// <summary>
		/// Typed to ScrollBar, so XAML only accepts it on ScrollBar elements, unlike the thumb
		/// brushes, which take any UIElement.
		/// </summary>
		public static void SetScrollBarBackground(ScrollBar element, Brush value)
		{
			// Writes only on the given scroll bar. Because the property does not inherit, elements
			// inside the bar see the value only if their template binds back to the bar.
			element.SetValue(ScrollBarBackgroundProperty, value);
		}

		public static Brush GetScrollBarBackground(ScrollBar element)
		{
			return (Brush)element.GetValue(ScrollBarBackgroundProperty);
		}

		/// <summary>
		/// Typed to ScrollBar; the vertical and horizontal thumb styles are separate so one bar can
		/// hold both and its template picks by orientation.
		/// </summary>
		public static void SetVerticalThumbStyle(ScrollBar element, Style value)
		{
			element.SetValue(VerticalThumbStyleProperty, value);
		}

		/// <summary>
		/// Vertical and horizontal thumb styles are independent properties, so setting one leaves
		/// the other null.
		/// </summary>
		public static Style GetVerticalThumbStyle(ScrollBar element)
		{
			return (Style)element.GetValue(VerticalThumbStyleProperty);
		}

		public static void SetHorizontalThumbStyle(ScrollBar element, Style value)
		{
			element.SetValue(HorizontalThumbStyleProperty, value);
		}

		public static Style GetHorizontalThumbStyle(ScrollBar element)
		{
			return (Style)element.GetValue(HorizontalThumbStyleProperty);
		}

		/// <summary>
		/// Declared on UIElement so it can be set on the ScrollBar or on a thumb inside its
		/// template.
		/// </summary>
		public static void SetThumbContentLayoutTransform(UIElement element, Transform value)
		{
			// Setting this on a thumb and on its ScrollBar stores two independent values. A
			// template reads whichever element it binds to, with no fallback from one to the
			// other.
			element.SetValue(ThumbContentLayoutTransformProperty, value);
		}

		public static Transform GetThumbContentLayoutTransform(UIElement element)
		{
			// Returns null by default rather than an identity transform, so a caller applying the
			// result directly must handle null.
			return (Transform)element.GetValue(ThumbContentLayoutTransformProperty);
		}

		/// <summary>
		/// The brush accessors from here on share one shape: a direct SetValue or GetValue with no
		/// check or conversion beyond the Brush cast, and any UIElement accepted.
		/// </summary>
		public static void SetThumbBackgroundHoverBrush(UIElement element, Brush value)
		{
			element.SetValue(ThumbBackgroundHoverBrushProperty, value);
		}

		public static Brush GetThumbBackgroundHoverBrush(UIElement element)
		{
			return (Brush)element.GetValue(ThumbBackgroundHoverBrushProperty);
		}

		public static void SetThumbBorderHoverBrush(UIElement element, Brush value)
		{
			element.SetValue(ThumbBorderHoverBrushProperty, value);
		}

		public static Brush GetThumbBorderHoverBrush(UIElement element)
		{
			return (Brush)element.GetValue(ThumbBorderHoverBrushProperty);
		}

		/// <summary>
		/// The pressed border brush is stored apart from the pressed background brush, so setting
		/// one leaves the other at its own value or null.
		/// </summary>
		public static void SetThumbBorderPressedBrush(UIElement element, Brush value)
		{
			element.SetValue(ThumbBorderPressedBrushProperty, value);
		}

		public static Brush GetThumbBorderPressedBrush(UIElement element)
		{
			return (Brush)element.GetValue(ThumbBorderPressedBrushProperty);
		}

		public static void SetThumbBackgroundPressedBrush(UIElement element, Brush value)
		{
			element.SetValue(ThumbBackgroundPressedBrushProperty, value);
		}

		public static Brush GetThumbBackgroundPressedBrush(UIElement element)
		{
			return (Brush)element.GetValue(ThumbBackgroundPressedBrushProperty);
		}

		public static void SetThumbBorderNormalBrush(UIElement element, Brush value)
		{
			element.SetValue(ThumbBorderNormalBrushProperty, value);
		}

		public static Brush GetThumbBorderNormalBrush(UIElement element)
		{
			return (Brush)element.GetValue(ThumbBorderNormalBrushProperty);
		}

		public static void SetThumbBackgroundNormalBrush(UIElement element, Brush value)
		{
			element.SetValue(ThumbBackgroundNormalBrushProperty, value);
		}

		public static Brush GetThumbBackgroundNormalBrush(UIElement element)
		{
			return (Brush)element.GetValue(ThumbBackgroundNormalBrushProperty);
		}

		/// <summary>
		/// The glow style accessors run pressed, hover, normal, the reverse of the field order.
		/// This has no effect, since each pair touches only its own property.
		/// </summary>
		public static void SetThumbGlowShadowChromePressedStyle(UIElement element, Style value)
		{
			element.SetValue(ThumbGlowShadowChromePressedStyleProperty, value);
		}

		public static Style GetThumbGlowShadowChromePressedStyle(UIElement element)
		{
			return (Style)element.GetValue(ThumbGlowShadowChromePressedStyleProperty);
		}

		public static void SetThumbGlowShadowChromeHoverStyle(UIElement element, Style value)
		{
			element.SetValue(ThumbGlowShadowChromeHoverStyleProperty, value);
		}

		public static Style GetThumbGlowShadowChromeHoverStyle(UIElement element)
		{
			return (Style)element.GetValue(ThumbGlowShadowChromeHoverStyleProperty);
		}

		public static void SetThumbGlowShadowChromeNormalStyle(UIElement element, Style value)
		{
			element.SetValue(ThumbGlowShadowChromeNormalStyleProperty, value);
		}

		public static Style GetThumbGlowShadowChromeNormalStyle(UIElement element)
		{
			return (Style)element.GetValue(ThumbGlowShadowChromeNormalStyleProperty);
		}

		/// <summary>
		/// Unlike ScrollBarBackground, the line button brushes accept any UIElement. They can
		/// therefore be set on a button inside the scroll bar template as well as on the bar
		/// itself.
		/// </summary>
		public static void SetScrollBarLineButtonBackgroundHoverBrush(UIElement element, Brush value)
		{
			element.SetValue(ScrollBarLineButtonBackgroundHoverBrushProperty, value);
		}

		public static Brush GetScrollBarLineButtonBackgroundHoverBrush(UIElement element)
		{
			return (Brush)element.GetValue(ScrollBarLineButtonBackgroundHoverBrushProperty);
		}

		public static void SetScrollBarLineButtonBackgroundNormalBrush(UIElement element, Brush value)
		{
			element.SetValue(ScrollBarLineButtonBackgroundNormalBrushProperty, value);
		}

		public static Brush GetScrollBarLineButtonBackgroundNormalBrush(UIElement element)
		{
			return (Brush)element.GetValue(ScrollBarLineButtonBackgroundNormalBrushProperty);
		}

		/// <summary>
		/// Accepts any UIElement, though the getter for ScrollBarStyle is restricted to
		/// ScrollViewer; the two are independent properties.
		/// </summary>
		public static void SetScrollBarButtonStyle(UIElement element, Style value)
		{
			element.SetValue(ScrollBarButtonStyleProperty, value);
		}

		public static Style GetScrollBarButtonStyle(UIElement element)
		{
			// The cast holds for null and for any stored value, since the typed setter only passes
			// Style values for this property.
			return (Style)element.GetValue(ScrollBarButtonStyleProperty);
		}
		#endregion
	}
}
