/*
 * Holds the shared shadow settings (colour, depth, opacity, blur radius and direction) as
 * dependency properties for shadow decorators that derive from this abstract adorner decorator. It
 * also hides the decorator while it has no child. Change callbacks push negative depth or blur
 * values back to zero, and every property change marks the element for a new render. The arrange
 * override and the visual-children notification work through one private flag to collapse the
 * element and later show it again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using JetBrains.Annotations;

namespace BrariVan.Controls.Decorators
{
        [PublicAPI]
        public abstract class BaseShadowChrome : AdornerDecorator
        {
                /// <summary>
                /// Change callback for ShadowDepth. A negative new value such as -3 is overwritten
                /// with 0, which raises this callback once more with 0. That second call returns
                /// early, so the depth does not stay below zero. Zero and positive values pass
                /// untouched.
                /// </summary>
                private static void CheckDepth(DependencyObject dependencyObject,
                        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
                {
                        var chrome = (BaseShadowChrome) dependencyObject;

                        if ((double) dependencyPropertyChangedEventArgs.NewValue >= 0) return;
                        chrome.ShadowDepth = 0d;
                }

                /// <summary>
                /// Same clamp for BlurRadius: a new value of -2.5 becomes 0, and any value of zero
                /// or more is kept.
                /// </summary>
                private static void CheckBlurRadius(DependencyObject dependencyObject,
                        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
                {
                        var chrome = (BaseShadowChrome) dependencyObject;

                        if ((double) dependencyPropertyChangedEventArgs.NewValue >= 0) return;
                        chrome.BlurRadius = 0d;
                }

                [Category("Common Properties")] public Color Color
                {
                        get => (Color) GetValue(ColorProperty);
                        set => SetValue(ColorProperty, value);
                }
                [Category("Common Properties")]
                [Description("Distance from centre")]
                public double ShadowDepth
                {
                        get => (double) GetValue(ShadowDepthProperty);
                        set => SetValue(ShadowDepthProperty, value);
                }
                [Category("Common Properties")]
                [Description("Shadow opacity")]
                public double ShadowOpacity
                {
                        get => (double) GetValue(ShadowOpacityProperty);
                        set => SetValue(ShadowOpacityProperty, value);
                }
                [Category("Common Properties")]
                [Description("Size of the drop shadow")]
                public double BlurRadius
                {
                        get => (double) GetValue(BlurRadiusProperty);
                        set => SetValue(BlurRadiusProperty, value);
                }
                /// <summary>
                /// Whole degrees, defaulting to 315 from its metadata; no callback restricts its
                /// range.
                /// </summary>
                [Category("Common Properties")]
                [Description("Angle of the shadow")]
                public int Direction
                {
                        get => (int) GetValue(DirectionProperty);
                        set => SetValue(DirectionProperty, value);
                }

                /// <summary>
                /// Every property here carries AffectsRender, so changing any of them invalidates
                /// the visual. Color starts transparent, depth and blur start at 0, and opacity
                /// starts at 1.
                /// </summary>
                public static readonly DependencyProperty ColorProperty =
                        DependencyProperty.Register("Color", typeof(Color), typeof(BaseShadowChrome),
                                new FrameworkPropertyMetadata(Colors.Transparent,
                                        FrameworkPropertyMetadataOptions.AffectsRender));
                /// <summary>
                /// CheckDepth runs after the value is stored, so a negative value is held briefly
                /// before the callback resets it.
                /// </summary>
                public static readonly DependencyProperty ShadowDepthProperty =
                        DependencyProperty.Register("ShadowDepth", typeof(double), typeof(BaseShadowChrome),
                                new FrameworkPropertyMetadata(0d,
                                        FrameworkPropertyMetadataOptions.AffectsRender,
                                        CheckDepth));
                public static readonly DependencyProperty BlurRadiusProperty =
                        DependencyProperty.Register("BlurRadius", typeof(double), typeof(BaseShadowChrome),
                                new FrameworkPropertyMetadata(0d,
                                        FrameworkPropertyMetadataOptions.AffectsRender,
                                        CheckBlurRadius));
                public static readonly DependencyProperty DirectionProperty =
                        DependencyProperty.Register("Direction", typeof(int), typeof(BaseShadowChrome),
                                new FrameworkPropertyMetadata(315,
                                        FrameworkPropertyMetadataOptions.AffectsRender));
                public static readonly DependencyProperty ShadowOpacityProperty =
                        DependencyProperty.Register("ShadowOpacity",
                                typeof(double), typeof(BaseShadowChrome),
                                new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

                /// <summary>
                /// Set when arrange finds no child and collapses the element, and read when visual
                /// children change. Because of it, only a collapse made by ArrangeOverride is
                /// undone there, not one set from outside.
                /// </summary>
                private bool _collapsedWithoutChild;

                /// <summary>
                /// Shows the decorator again once a child is set after it collapsed for lack of one.
                /// </summary>
                protected override void OnVisualChildrenChanged(DependencyObject visualAdded,
                        DependencyObject visualRemoved)
                {
                        base.OnVisualChildrenChanged(visualAdded, visualRemoved);

                        // There is nothing to undo unless a child is now present and the collapse
                        // came from ArrangeOverride. A collapsed element is not arranged again, so
                        // this is the path that brings it back.
                        if (Child == null || !_collapsedWithoutChild) return;
                        _collapsedWithoutChild = false;
                        Visibility = Visibility.Visible;
                }


                /// <summary>
                /// Arranges once with the offered size. With no child it then collapses and reports
                /// a zero size; with a child it arranges again using the child's own rendered size,
                /// so the decorator fits its content rather than the space offered.
                /// </summary>
                protected override Size ArrangeOverride(Size arrangeSize)
                {
                        base.ArrangeOverride(arrangeSize);

                        if (Child == null)
                        {
                                _collapsedWithoutChild = true;
                                Visibility = Visibility.Collapsed;
                                return new Size();
                        }

                        return base.ArrangeOverride(Child.RenderSize);
                }
        }
}
