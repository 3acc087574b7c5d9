/*
 * Declares attached properties for styling a panel-like control: styles for an expander toggle, a
 * header and the panel content; header background, padding and height; a corner radius; and drop
 * and inner shadow brushes. Every property is a plain stored value with no change callback or
 * inheritance, read back by a cast in its getter. Fields and accessors are not grouped under
 * matching region names, so the HeaderStyle region also holds the PanelContentStyle and shadow
 * accessors, whose fields sit at the end of the class.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls
{
    public static class ContentPanel
    {
        #region ExpanderToggleStyle

        public static readonly DependencyProperty ExpanderToggleStyleProperty = DependencyProperty.RegisterAttached("ExpanderToggleStyle", typeof(Style), typeof(ContentPanel), new PropertyMetadata(null));

        public static void SetExpanderToggleStyle(UIElement element, Style value)
        {
            element.SetValue(ExpanderToggleStyleProperty, value);
        }

        public static Style GetExpanderToggleStyle(UIElement element)
        {
            return (Style)element.GetValue(ExpanderToggleStyleProperty);
        }

        #endregion

        #region HeaderStyle

        /// <summary>
        /// HeaderStyle and the two shadow brushes accept any DependencyObject, while
        /// PanelContentStyle and the other properties accept only UIElement; the accessor parameter
        /// type limits where XAML can attach each one.
        /// </summary>
        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.RegisterAttached("HeaderStyle", typeof(Style), typeof(ContentPanel), new PropertyMetadata(null));

        /// <summary>
        /// Writes PanelContentStyleProperty, declared near the end of the class, not the
        /// HeaderStyle property that this region is named for.
        /// </summary>
        public static void SetPanelContentStyle(UIElement element, Style value)
        {
            element.SetValue(PanelContentStyleProperty, value);
        }

        public static Style GetPanelContentStyle(UIElement element)
        {
            return (Style)element.GetValue(PanelContentStyleProperty);
        }

        public static Brush GetInnerShadowBrush(DependencyObject obj)
        {
            return (Brush) obj.GetValue(InnerShadowBrushProperty);
        }

        public static void SetInnerShadowBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(InnerShadowBrushProperty, value);
        }

        public static Brush GetDropShadowBrush(DependencyObject obj)
        {
            return (Brush) obj.GetValue(DropShadowBrushProperty);
        }

        public static void SetDropShadowBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(DropShadowBrushProperty, value);
        }

        public static Style GetHeaderStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(HeaderStyleProperty);
        }

        public static void SetHeaderStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(HeaderStyleProperty, value);
        }

        #endregion

        #region CornerRadius

        /// <summary>
        /// Separate from AutobahnUIElement's CornerRadius: it neither inherits nor carries render
        /// flags, so it applies only to the element that sets it, and it defaults to zero on every
        /// corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ContentPanel), new PropertyMetadata(default(CornerRadius)));

        public static void SetCornerRadius(UIElement element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(UIElement element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }
        #endregion

        #region HeaderBackground

        /// <summary>
        /// With a null default, a template reading this gets no brush until one is set.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.RegisterAttached("HeaderBackground", typeof(Brush), typeof(ContentPanel), new PropertyMetadata(null));

        public static void SetHeaderBackground(UIElement element, Brush value)
        {
            element.SetValue(HeaderBackgroundProperty, value);
        }

        public static Brush GetHeaderBackground(UIElement element)
        {
            return (Brush)element.GetValue(HeaderBackgroundProperty);
        }

        #endregion

        #region HeaderPadding

        /// <summary>
        /// The default is a Thickness of zero on every side, so an unset header gets no padding
        /// from this value.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty = DependencyProperty.RegisterAttached("HeaderPadding", typeof(Thickness), typeof(ContentPanel), new PropertyMetadata(default(Thickness)));

        public static void SetHeaderPadding(UIElement element, Thickness value)
        {
            element.SetValue(HeaderPaddingProperty, value);
        }

        public static Thickness GetHeaderPadding(UIElement element)
        {
            return (Thickness)element.GetValue(HeaderPaddingProperty);
        }

        #endregion

        #region HeaderHeight

        /// <summary>
        /// The default must be the double 0.0, because registering a double property with an int 0
        /// as its default throws at type initialization.
        /// </summary>
        public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.RegisterAttached("HeaderHeight", typeof(double), typeof(ContentPanel), new PropertyMetadata(0.0));

        public static void SetHeaderHeight(UIElement element, double value)
        {
            element.SetValue(HeaderHeightProperty, value);
        }

        public static double GetHeaderHeight(UIElement element)
        {
            return (double)element.GetValue(HeaderHeightProperty);
        }

        #endregion

        /// <summary>
        /// These fields are declared after the accessors that use them; all static initializers
        /// finish before any of those static methods can run, so their position does not matter to
        /// callers.
        /// </summary>
        public static readonly DependencyProperty DropShadowBrushProperty =
            DependencyProperty.RegisterAttached("DropShadowBrush", typeof (Brush), typeof (ContentPanel),
                                                new PropertyMetadata(null));

        public static readonly DependencyProperty InnerShadowBrushProperty =
            DependencyProperty.RegisterAttached("InnerShadowBrush", typeof (Brush), typeof (ContentPanel),
                                                new PropertyMetadata(null));

        public static readonly DependencyProperty PanelContentStyleProperty =
          DependencyProperty.RegisterAttached("PanelContentStyle", typeof(Style), typeof(ContentPanel), new PropertyMetadata(null));

    }
}
