/*
 * Holds the two styles used by SeparatorStyleSelector.
 */
using System.Windows;

namespace BrariVan.Controls.Selectors {
    /// <summary>
    /// The styles are dependency properties, so they can take values from bindings or resource
    /// references. Both are registered without metadata, so an unset style reads as null, and the
    /// selector then falls back to the base style.
    /// </summary>
    public class SeparatorStyleSelectorStyles : DependencyObject
    {
        public static readonly DependencyProperty SeparatorStyleProperty = DependencyProperty.Register("SeparatorStyle", typeof(Style), typeof(SeparatorStyleSelectorStyles));
        public static readonly DependencyProperty DefaultStyleProperty = DependencyProperty.Register("DefaultStyle", typeof(Style), typeof(SeparatorStyleSelectorStyles));

        public Style DefaultStyle {
            get { return (Style)GetValue(DefaultStyleProperty);  }
            set { SetValue(DefaultStyleProperty, value); }
        }

        public Style SeparatorStyle {
            get { return (Style)GetValue(SeparatorStyleProperty); }
            set { SetValue(SeparatorStyleProperty, value); }
        }
    }
}
