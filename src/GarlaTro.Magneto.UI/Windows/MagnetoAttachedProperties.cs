/*
 * Declares an attached HoverOpacity double that any WPF element can carry, defaulting to 0.0, with
 * null-checked static get and set helpers named as WPF attached properties expect.
 */
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.UI.Windows
{
   internal static class MagnetoAttachedProperties
   {
      public static readonly DependencyProperty HoverOpacityProperty =
         DependencyProperty.RegisterAttached("HoverOpacity", typeof(double), typeof(MagnetoAttachedProperties),
            new PropertyMetadata(0.0));

      public static double GetHoverOpacity(DependencyObject dependencyObject)
      {
         Guard.ArgumentIsNotNull(dependencyObject, nameof(dependencyObject));

         return (double)dependencyObject.GetValue(HoverOpacityProperty);
      }

      public static void SetHoverOpacity(DependencyObject dependencyObject, double opacity)
      {
         Guard.ArgumentIsNotNull(dependencyObject, nameof(dependencyObject));

         dependencyObject.SetValue(HoverOpacityProperty, opacity);
      }
   }
}
