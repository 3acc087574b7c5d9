/*
 * Registers two attached dependency properties with static get and set accessors.
 * TrueScrollableWidth holds a double with no change handling, while Immutable holds a bool whose
 * change callback throws once the stored value is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.GridBox
{
    internal static class SpecialProperties
    {
        public static readonly DependencyProperty TrueScrollableWidthProperty = DependencyProperty.RegisterAttached(
            "TrueScrollableWidth", typeof(double), typeof(SpecialProperties), new PropertyMetadata(default(double)));

        public static void SetTrueScrollableWidth(UIElement element, double value)
        {
            element.SetValue(TrueScrollableWidthProperty, value);
        }

        public static double GetTrueScrollableWidth(UIElement element)
        {
            // An element that never had the property set reads the metadata default, 0.0.
            return (double) element.GetValue(TrueScrollableWidthProperty);
        }

        public static readonly DependencyProperty ImmutableProperty = DependencyProperty.RegisterAttached(
            "Immutable", typeof(bool), typeof(SpecialProperties), new PropertyMetadata(default(bool), OnImmutableChanged));

        public static void SetImmutable(UIElement element, bool value)
        {
            element.SetValue(ImmutableProperty, value);
        }

        public static bool GetImmutable(UIElement element)
        {
            return (bool) element.GetValue(ImmutableProperty);
        }

        private static void OnImmutableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This property must be set once and never changed; any change after that throws.
            if (!(bool) e.OldValue)
                return;
            // Reached only when the old value was true, so an unset element can go from false to
            // true once, but any later change back to false throws.
            throw new InvalidOperationException("ImmutableProperty is a hack. It is not supposed to change.");
        }
    }
}
