/*
 * Attached IsCheckBox flag, false by default, that can be set on any element. It has no change
 * callback, so setting it only stores the value for styles or other code to read.
 */
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class MenuItemExtensions
    {
        public static readonly DependencyProperty IsCheckBoxProperty =
            DependencyProperty.RegisterAttached("IsCheckBox", typeof (bool), typeof (MenuItemExtensions),
            new PropertyMetadata(false));

        public static void SetIsCheckBox(DependencyObject element, bool value)
        {
            element.SetValue(IsCheckBoxProperty, value);
        }

        public static bool GetIsCheckBox(DependencyObject element)
        {
            return (bool) element.GetValue(IsCheckBoxProperty);
        }
    }
}
