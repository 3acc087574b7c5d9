/*
 * Lets a MenuItem pass its clicks to a RadioButton placed in its Icon, switched on and off by the
 * RouteClicksToRadioButton attached property. Setting the property to true adds a Click handler
 * and any other value removes it; the handler then checks the RadioButton if it is not already
 * checked.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVan.Common;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Routes clicks from a MenuItem to a RadioButton in the Icon
    /// </summary>
    internal static class RadioButtonMenuBehavior
    {
        public static readonly DependencyProperty RouteClicksToRadioButtonProperty = DependencyProperty.RegisterAttached(
            "RouteClicksToRadioButton",
            typeof(bool),
            typeof(RadioButtonMenuBehavior),
            new PropertyMetadata(OnRouteClicksChanged));

        public static void SetRouteClicksToRadioButton(UIElement element, bool value)
        {
            element.SetValue(RouteClicksToRadioButtonProperty, value);
        }

        private static void OnRouteClicksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Guard.OfType<MenuItem>(d);
            var menuItem = (MenuItem)d;

            // The callback runs only when the value actually changes, so setting true twice does
            // not add the handler twice.
            if (e.NewValue as bool? == true)
            {
                menuItem.Click += RouteClicks;
            }
            else
            {
                menuItem.Click -= RouteClicks;
            }
        }

        private static void RouteClicks(object sender, RoutedEventArgs e)
        {
            Guard.OfType<MenuItem>(sender);
            var menuItem = (MenuItem)sender;

            if (menuItem.Icon is RadioButton radioButton)
            {
                // A click only ever checks the button, so clicking an item whose button is already
                // checked leaves it checked.
                if (radioButton.IsChecked != true)
                {
                    radioButton.IsChecked = true;
                }
            }
        }
    }
}
