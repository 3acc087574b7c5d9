/*
 * Attached Text string that can be set on any element. It has no change callback, so it only
 * stores the value, and the empty PropertyMetadata gives it a default of null.
 */
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class Watermark
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Watermark), new PropertyMetadata());

        public static void SetText(DependencyObject element, string value)
        {
            element.SetValue(TextProperty, value);
        }

        public static string GetText(DependencyObject element)
        {
            return (string)element.GetValue(TextProperty);
        }
    }
}
