/*
 * Two content controls for inner-glow styling whose appearance comes from default styles keyed to
 * their own types. InnerGlow2 adds a drop shadow effect, a corner radius, a shadow thickness and a
 * shadow border brush, each flagged to redraw the control on change. InnerGlow carries only a
 * corner radius.
 */
namespace BrariVan.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    public class InnerGlow2 : ContentControl
    {
        public static readonly DependencyProperty InnerShadowProperty;
        public static readonly DependencyProperty CornerRadiusProperty;
        public static readonly DependencyProperty InnerShadowThicknessProperty;
        public static readonly DependencyProperty InnerShadowBorderBrushProperty;

        /// <summary>
        /// Defaults are no shadow effect, corner radius 3, shadow thickness 1 on every side and no
        /// border brush; AffectsRender makes any change redraw the control.
        /// </summary>
        static InnerGlow2()
        {
            InnerShadowProperty = DependencyProperty.Register("InnerShadow", typeof(DropShadowEffect), typeof(InnerGlow2), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(InnerGlow2), new FrameworkPropertyMetadata(new CornerRadius(3), FrameworkPropertyMetadataOptions.AffectsRender));
            InnerShadowThicknessProperty = DependencyProperty.Register("InnerShadowThickness", typeof(Thickness), typeof(InnerGlow2), new FrameworkPropertyMetadata(new Thickness(1), FrameworkPropertyMetadataOptions.AffectsRender));
            InnerShadowBorderBrushProperty = DependencyProperty.Register("InnerShadowBorderBrush", typeof(Brush), typeof(InnerGlow2), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
            // Makes the control look up the theme style keyed to its own type instead of using
            // ContentControl's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InnerGlow2), new FrameworkPropertyMetadata(typeof(InnerGlow2)));

        }

        /// <summary>
        /// The wrappers only call GetValue and SetValue. XAML and bindings set the dependency
        /// property directly, so any logic added here would be bypassed.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }

            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public DropShadowEffect InnerShadow
        {
            get
            {
                return (DropShadowEffect)GetValue(InnerShadowProperty);
            }

            set
            {
                SetValue(InnerShadowProperty, value);
            }
        }

        public Thickness InnerShadowThickness
        {
            get
            {
                return (Thickness)GetValue(InnerShadowThicknessProperty);
            }

            set
            {
                SetValue(InnerShadowThicknessProperty, value);
            }
        }

        public Brush InnerShadowBorderBrush
        {
            get
            {
                return (Brush)GetValue(InnerShadowBorderBrushProperty);
            }

            set
            {
                SetValue(InnerShadowBorderBrushProperty, value);
            }
        }
    }

    /// <summary>
    /// Unlike InnerGlow2, CornerRadius is registered without metadata, so its default is a zero
    /// radius and it carries no AffectsRender flag.
    /// </summary>
    public class InnerGlow : ContentControl
    {
        public static readonly DependencyProperty CornerRadiusProperty;


        static InnerGlow()
        {
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(InnerGlow));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InnerGlow), new FrameworkPropertyMetadata(typeof(InnerGlow)));
        }

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }

            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
    }
}
