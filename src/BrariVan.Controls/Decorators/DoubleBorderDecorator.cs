/*
 * Extends UIElementChrome with three dependency properties: an inner border brush, an inner border
 * thickness and an outer glow thickness. It also points the default style key at its own type, so
 * a theme style keyed by this class supplies its look.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;

namespace BrariVan.Controls.Decorators
{
        [PublicAPI]
        public class DoubleBorderDecorator : UIElementChrome
        {
                public static readonly DependencyProperty InnerBorderBrushProperty;
                public static readonly DependencyProperty InnerBorderThicknessProperty;
                public static readonly DependencyProperty OuterGlowSizeProperty;

                /// <summary>
                /// Registers the three properties before overriding the style key metadata. The
                /// brush has no default and stays null until set, while both thicknesses default to
                /// zero on every side.
                /// </summary>
                static DoubleBorderDecorator()
                {
                        InnerBorderBrushProperty = DependencyProperty.Register("InnerBorderBrush",
                                typeof(Brush), typeof(DoubleBorderDecorator), new FrameworkPropertyMetadata());
                        // Both Thickness properties pass values through IsValidThickness. A value
                        // it rejects makes SetValue throw, and the old value stays in place.
                        InnerBorderThicknessProperty = DependencyProperty.Register("InnerBorderThickness",
                                typeof(Thickness), typeof(DoubleBorderDecorator),
                                new FrameworkPropertyMetadata(new Thickness()),
                                IsValidThickness);
                        OuterGlowSizeProperty = DependencyProperty.Register("OuterGlowSize",
                                typeof(Thickness),
                                typeof(DoubleBorderDecorator), new FrameworkPropertyMetadata(new Thickness()),
                                IsValidThickness);
                        // Without this override, style lookup would keep using the key inherited
                        // from the base class.
                        DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleBorderDecorator),
                                new FrameworkPropertyMetadata(typeof(DoubleBorderDecorator)));
                }

                [Category("Appearance")] public Thickness OuterGlowSize
                {
                        get { return (Thickness) GetValue(OuterGlowSizeProperty); }
                        set { SetValue(OuterGlowSizeProperty, value); }
                }

                [Category("Brushes")] public Brush InnerBorderBrush
                {
                        get { return (Brush) GetValue(InnerBorderBrushProperty); }
                        set { SetValue(InnerBorderBrushProperty, value); }
                }

                [Category("Appearance")] public Thickness InnerBorderThickness
                {
                        get { return (Thickness) GetValue(InnerBorderThicknessProperty); }
                        set { SetValue(InnerBorderThicknessProperty, value); }
                }
        }
}
