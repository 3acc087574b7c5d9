/*
 * Registers a set of WPF attached properties that let any element carry per-state visual settings
 * for a button: Style objects for the chrome and for inner and drop shadows, brushes for
 * background, border and foreground, a corner radius and a position value. Each property is
 * registered once in a static field and paired with a static Get and Set method that read or write
 * the value stored on the target DependencyObject. Every registration uses the AffectsRender and
 * Inherits flags. A value set on a container therefore flows down to descendants that have no
 * value of their own, and a change marks the affected elements for re-render. The class holds no
 * state itself, and every default except CornerRadius and ButtonPosition is null.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls;

/// <summary>
/// Only static members live here, and the type is not a DependencyObject. Attached property values
/// are stored on the object passed to each getter or setter, not on an instance of this class.
/// Passing typeof(AutobahnButton) as owner is what makes the AutobahnButton.PropertyName syntax
/// work in XAML.
/// </summary>
public class AutobahnButton
{
    /// <summary>
    /// The string name must match the suffix of the Get and Set methods for XAML to resolve the
    /// attached property. Registering the same name twice for this owner throws during static
    /// initialization, so any new property needs a unique name. Because of Inherits, setting this
    /// once on a panel lets every element inside read it unless one sets its own value.
    /// </summary>
    public static readonly DependencyProperty ButtonChromeStyleProperty = DependencyProperty.RegisterAttached(
        "ButtonChromeStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    /// <summary>
    /// The stored object is cast back to Style. With the null default, this returns null when
    /// neither obj nor any ancestor has a value, so readers must handle null. A null obj throws
    /// NullReferenceException before any lookup.
    /// </summary>
    public static Style GetButtonChromeStyle(DependencyObject obj) { return (Style)obj.GetValue(ButtonChromeStyleProperty); }
    /// <summary>
    /// A local value set here takes precedence over any inherited one. Setting null stores a local
    /// null that hides an ancestor's value; ClearValue on the property is what lets inheritance
    /// resume.
    /// </summary>
    public static void SetButtonChromeStyle(DependencyObject obj, Style value) { obj.SetValue(ButtonChromeStyleProperty, value); }

    /// <summary>
    /// Hover, focus, pressed and checked each get their own property rather than one value switched
    /// by state. Nothing in this class chooses among them, so that choice rests with whatever code
    /// reads these values.
    /// </summary>
    public static readonly DependencyProperty ButtonChromeHoverStyleProperty = DependencyProperty.RegisterAttached(
        "ButtonChromeHoverStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    /// <summary>
    /// Returns null unless a hover chrome style was set on obj or inherited from an ancestor.
    /// </summary>
    public static Style GetButtonChromeHoverStyle(DependencyObject obj) { return (Style)obj.GetValue(ButtonChromeHoverStyleProperty); }
    public static void SetButtonChromeHoverStyle(DependencyObject obj, Style value) { obj.SetValue(ButtonChromeHoverStyleProperty, value); }

    /// <summary>
    /// Follows the same registration pattern as the other chrome style properties: Style type, null
    /// default, render-affecting and inherited.
    /// </summary>
    public static readonly DependencyProperty ButtonChromeFocusStyleProperty = DependencyProperty.RegisterAttached(
        "ButtonChromeFocusStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    public static Style GetButtonChromeFocusStyle(DependencyObject obj) { return (Style)obj.GetValue(ButtonChromeFocusStyleProperty); }
    public static void SetButtonChromeFocusStyle(DependencyObject obj, Style value) { obj.SetValue(ButtonChromeFocusStyleProperty, value); }

    /// <summary>
    /// Pressed is registered separately from hover, so a pressed style can differ from the hover
    /// style.
    /// </summary>
    public static readonly DependencyProperty ButtonChromePressedStyleProperty = DependencyProperty.RegisterAttached(
        "ButtonChromePressedStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    public static Style GetButtonChromePressedStyle(DependencyObject obj) { return (Style)obj.GetValue(ButtonChromePressedStyleProperty); }
    public static void SetButtonChromePressedStyle(DependencyObject obj, Style value) { obj.SetValue(ButtonChromePressedStyleProperty, value); }

    /// <summary>
    /// The checked chrome style is a separate slot from the other four chrome states.
    /// </summary>
    public static readonly DependencyProperty ButtonChromeCheckedStyleProperty = DependencyProperty.RegisterAttached(
        "ButtonChromeCheckedStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    /// <summary>
    /// Returns null on any element where no checked chrome style is set locally or above it in the
    /// tree.
    /// </summary>
    public static Style GetButtonChromeCheckedStyle(DependencyObject obj) { return (Style)obj.GetValue(ButtonChromeCheckedStyleProperty); }
    public static void SetButtonChromeCheckedStyle(DependencyObject obj, Style value) { obj.SetValue(ButtonChromeCheckedStyleProperty, value); }

    #region Shadow Styles
    #region Inner Shadow

    /// <summary>
    /// Five inner shadow properties follow: base, hover, checked, pressed and focused. All are
    /// typed as Style, and the property system rejects a stored value that is not a Style, which
    /// matters for untyped paths such as a direct SetValue call or a binding.
    /// </summary>
    public static readonly DependencyProperty InnerShadowStyleProperty = DependencyProperty.RegisterAttached(
        "InnerShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// With no value set on obj or an ancestor, this returns the null default.
    /// </summary>
    public static Style GetInnerShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(InnerShadowStyleProperty); }
    public static void SetInnerShadowStyle(DependencyObject obj, Style value) { obj.SetValue(InnerShadowStyleProperty, value); }

    /// <summary>
    /// Inherited like the rest, so one value set high in the tree reaches every button below it
    /// that lacks its own.
    /// </summary>
    public static readonly DependencyProperty HoverInnerShadowStyleProperty = DependencyProperty.RegisterAttached(
        "HoverInnerShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetHoverInnerShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(HoverInnerShadowStyleProperty); }
    public static void SetHoverInnerShadowStyle(DependencyObject obj, Style value) { obj.SetValue(HoverInnerShadowStyleProperty, value); }

    /// <summary>
    /// The checked inner shadow style is stored independently of the checked chrome style, so the
    /// two can be set separately.
    /// </summary>
    public static readonly DependencyProperty CheckedInnerShadowStyleProperty = DependencyProperty.RegisterAttached(
        "CheckedInnerShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetCheckedInnerShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(CheckedInnerShadowStyleProperty); }
    public static void SetCheckedInnerShadowStyle(DependencyObject obj, Style value) { obj.SetValue(CheckedInnerShadowStyleProperty, value); }

    /// <summary>
    /// A change to this value triggers a re-render through AffectsRender, without any extra code
    /// here.
    /// </summary>
    public static readonly DependencyProperty PressedInnerShadowStyleProperty = DependencyProperty.RegisterAttached(
        "PressedInnerShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetPressedInnerShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(PressedInnerShadowStyleProperty); }
    public static void SetPressedInnerShadowStyle(DependencyObject obj, Style value) { obj.SetValue(PressedInnerShadowStyleProperty, value); }
    /// <summary>
    /// The focused variant is the fifth member of the inner shadow group.
    /// </summary>
    public static readonly DependencyProperty FocusedInnerShadowStyleProperty = DependencyProperty.RegisterAttached(
        "FocusedInnerShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetFocusedInnerShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(FocusedInnerShadowStyleProperty); }
    public static void SetFocusedInnerShadowStyle(DependencyObject obj, Style value) { obj.SetValue(FocusedInnerShadowStyleProperty, value); }

    #endregion Inner Shadow

    #region Drop Shadow

    /// <summary>
    /// Four drop shadow properties follow: base, hover, checked and pressed. Each has a null
    /// default and inherits down the tree.
    /// </summary>
    public static readonly DependencyProperty DropShadowStyleProperty = DependencyProperty.RegisterAttached(
        "DropShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetDropShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(DropShadowStyleProperty); }
    public static void SetDropShadowStyle(DependencyObject obj, Style value) { obj.SetValue(DropShadowStyleProperty, value); }

    /// <summary>
    /// Returns through GetHoverDropShadowStyle as null unless set on obj or an ancestor.
    /// </summary>
    public static readonly DependencyProperty HoverDropShadowStyleProperty = DependencyProperty.RegisterAttached(
        "HoverDropShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetHoverDropShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(HoverDropShadowStyleProperty); }
    public static void SetHoverDropShadowStyle(DependencyObject obj, Style value) { obj.SetValue(HoverDropShadowStyleProperty, value); }

    /// <summary>
    /// Set independently of the checked inner shadow and checked chrome properties.
    /// </summary>
    public static readonly DependencyProperty CheckedDropShadowStyleProperty = DependencyProperty.RegisterAttached(
        "CheckedDropShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetCheckedDropShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(CheckedDropShadowStyleProperty); }
    public static void SetCheckedDropShadowStyle(DependencyObject obj, Style value) { obj.SetValue(CheckedDropShadowStyleProperty, value); }

    /// <summary>
    /// The pressed drop shadow is the last member of the drop shadow group.
    /// </summary>
    public static readonly DependencyProperty PressedDropShadowStyleProperty = DependencyProperty.RegisterAttached(
        "PressedDropShadowStyle", typeof(Style), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Style GetPressedDropShadowStyle(DependencyObject obj) { return (Style)obj.GetValue(PressedDropShadowStyleProperty); }
    public static void SetPressedDropShadowStyle(DependencyObject obj, Style value) { obj.SetValue(PressedDropShadowStyleProperty, value); }

    #endregion Drop Shadow
    #endregion

    #region Brushes

    /// <summary>
    /// Five background brushes follow: hover, checked, checked-and-hovered, pressed and focused.
    /// The combined checked-and-hovered state has its own slot, so code reading these can take it
    /// directly instead of combining the hover and checked brushes.
    /// </summary>
    public static readonly DependencyProperty HoverBackgroundBrushProperty = DependencyProperty.RegisterAttached(
        "HoverBackgroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// The stored value is cast to Brush; null comes back when nothing was set here or inherited.
    /// </summary>
    public static Brush GetHoverBackgroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(HoverBackgroundBrushProperty); }
    public static void SetHoverBackgroundBrush(DependencyObject obj, Brush value) { obj.SetValue(HoverBackgroundBrushProperty, value); }

    /// <summary>
    /// A checked background set on a container is inherited by every descendant button that has no
    /// local value.
    /// </summary>
    public static readonly DependencyProperty CheckedBackgroundBrushProperty = DependencyProperty.RegisterAttached(
        "CheckedBackgroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetCheckedBackgroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(CheckedBackgroundBrushProperty); }
    public static void SetCheckedBackgroundBrush(DependencyObject obj, Brush value) { obj.SetValue(CheckedBackgroundBrushProperty, value); }

    /// <summary>
    /// Separate from both HoverBackgroundBrush and CheckedBackgroundBrush; setting those two does
    /// not fill this one.
    /// </summary>
    public static readonly DependencyProperty CheckedAndHoveredBackgroundBrushProperty = DependencyProperty.RegisterAttached(
        "CheckedAndHoveredBackgroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetCheckedAndHoveredBackgroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(CheckedAndHoveredBackgroundBrushProperty); }
    public static void SetCheckedAndHoveredBackgroundBrush(DependencyObject obj, Brush value) { obj.SetValue(CheckedAndHoveredBackgroundBrushProperty, value); }

    /// <summary>
    /// Pressed background, registered the same way as the other brushes.
    /// </summary>
    public static readonly DependencyProperty PressedBackgroundBrushProperty = DependencyProperty.RegisterAttached(
        "PressedBackgroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetPressedBackgroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(PressedBackgroundBrushProperty); }
    public static void SetPressedBackgroundBrush(DependencyObject obj, Brush value) { obj.SetValue(PressedBackgroundBrushProperty, value); }

    /// <summary>
    /// Focused background, the last of the five background brushes.
    /// </summary>
    public static readonly DependencyProperty FocusedBackgroundBrushProperty = DependencyProperty.RegisterAttached(
        "FocusedBackgroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetFocusedBackgroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(FocusedBackgroundBrushProperty); }
    public static void SetFocusedBackgroundBrush(DependencyObject obj, Brush value) { obj.SetValue(FocusedBackgroundBrushProperty, value); }

    /// <summary>
    /// Four border brushes follow: hover, checked, pressed and focused. Unlike the background
    /// group, there is no combined checked-and-hovered border property.
    /// </summary>
    public static readonly DependencyProperty HoverBorderBrushProperty = DependencyProperty.RegisterAttached(
        "HoverBorderBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetHoverBorderBrush(DependencyObject obj) { return (Brush)obj.GetValue(HoverBorderBrushProperty); }
    public static void SetHoverBorderBrush(DependencyObject obj, Brush value) { obj.SetValue(HoverBorderBrushProperty, value); }

    /// <summary>
    /// Checked border brush, null by default and inherited.
    /// </summary>
    public static readonly DependencyProperty CheckedBorderBrushProperty = DependencyProperty.RegisterAttached(
        "CheckedBorderBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetCheckedBorderBrush(DependencyObject obj) { return (Brush)obj.GetValue(CheckedBorderBrushProperty); }
    public static void SetCheckedBorderBrush(DependencyObject obj, Brush value) { obj.SetValue(CheckedBorderBrushProperty, value); }

    /// <summary>
    /// Pressed border brush; a change re-renders affected elements through AffectsRender.
    /// </summary>
    public static readonly DependencyProperty PressedBorderBrushProperty = DependencyProperty.RegisterAttached(
        "PressedBorderBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetPressedBorderBrush(DependencyObject obj) { return (Brush)obj.GetValue(PressedBorderBrushProperty); }
    public static void SetPressedBorderBrush(DependencyObject obj, Brush value) { obj.SetValue(PressedBorderBrushProperty, value); }

    /// <summary>
    /// Focused border brush, the last of the four border properties.
    /// </summary>
    public static readonly DependencyProperty FocusedBorderBrushProperty = DependencyProperty.RegisterAttached(
        "FocusedBorderBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetFocusedBorderBrush(DependencyObject obj) { return (Brush)obj.GetValue(FocusedBorderBrushProperty); }
    public static void SetFocusedBorderBrush(DependencyObject obj, Brush value) { obj.SetValue(FocusedBorderBrushProperty, value); }


    /// <summary>
    /// Three foreground brushes follow: hover, checked and pressed.
    /// </summary>
    public static readonly DependencyProperty HoverForegroundBrushProperty = DependencyProperty.RegisterAttached(
        "HoverForegroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetHoverForegroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(HoverForegroundBrushProperty); }
    public static void SetHoverForegroundBrush(DependencyObject obj, Brush value) { obj.SetValue(HoverForegroundBrushProperty, value); }

    /// <summary>
    /// Because of Inherits, a checked foreground set on a container reaches all descendant buttons
    /// unless one overrides it locally.
    /// </summary>
    public static readonly DependencyProperty CheckedForegroundBrushProperty = DependencyProperty.RegisterAttached(
        "CheckedForegroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetCheckedForegroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(CheckedForegroundBrushProperty); }
    public static void SetCheckedForegroundBrush(DependencyObject obj, Brush value) { obj.SetValue(CheckedForegroundBrushProperty, value); }

    /// <summary>
    /// Pressed foreground, the last registered brush.
    /// </summary>
    public static readonly DependencyProperty PressedForegroundBrushProperty = DependencyProperty.RegisterAttached(
        "PressedForegroundBrush", typeof(Brush), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    public static Brush GetPressedForegroundBrush(DependencyObject obj) { return (Brush)obj.GetValue(PressedForegroundBrushProperty); }
    public static void SetPressedForegroundBrush(DependencyObject obj, Brush value) { obj.SetValue(PressedForegroundBrushProperty, value); }
    #endregion

    /// <summary>
    /// Unlike the style and brush properties, this one has a non-null default: new
    /// CornerRadius(3.0) is a uniform radius, so TopLeft, TopRight, BottomRight and BottomLeft are
    /// each 3. Setting it to 0 on a container makes every descendant read 0 unless one sets its own
    /// value.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached(
        "CornerRadius", typeof(CornerRadius), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(new CornerRadius(3.0), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    /// <summary>
    /// The cast unboxes a CornerRadius. Because the default is a CornerRadius, an element with
    /// nothing set returns 3 on all four corners rather than failing.
    /// </summary>
    public static CornerRadius GetCornerRadius(DependencyObject obj) { return (CornerRadius)obj.GetValue(CornerRadiusProperty); }
    public static void SetCornerRadius(DependencyObject obj, CornerRadius value) { obj.SetValue(CornerRadiusProperty, value); }

    /// <summary>
    /// Defaults to AutobahnButtonPosition.NotSet, so readers can tell an unspecified position apart
    /// from any explicit one. Because the property inherits, a value set on a container reaches
    /// every button inside, and a button needing a different position must set its own local value.
    /// </summary>
    public static readonly DependencyProperty ButtonPositionProperty = DependencyProperty.RegisterAttached(
        "ButtonPosition", typeof(AutobahnButtonPosition), typeof(AutobahnButton),
        new FrameworkPropertyMetadata(AutobahnButtonPosition.NotSet, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    /// <summary>
    /// Returns NotSet when neither obj nor any ancestor has a value; the cast unboxes the stored
    /// enum.
    /// </summary>
    public static AutobahnButtonPosition GetButtonPosition(DependencyObject obj) { return (AutobahnButtonPosition)obj.GetValue(ButtonPositionProperty); }
    /// <summary>
    /// A local value set here takes precedence over any position inherited from an ancestor.
    /// </summary>
    public static void SetButtonPosition(DependencyObject obj, AutobahnButtonPosition value) { obj.SetValue(ButtonPositionProperty, value); }
}
