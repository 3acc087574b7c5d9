/*
 * Attached IsFocused property that lets a binding or style move keyboard focus: when it becomes
 * true on an element, that element is asked to take focus.
 */
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public static class FocusExtension
    {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(
                "IsFocused", typeof (bool), typeof (FocusExtension), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uie = (UIElement) d;
            // Only a change to true calls Focus, and setting false does nothing. The callback runs
            // only when the value changes, so the property must go back to false before true can
            // focus the element again.
            if ((bool) e.NewValue)
            {
                uie.Focus();
            }
        }
    }
}
