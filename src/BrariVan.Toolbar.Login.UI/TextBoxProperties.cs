/*
 * Defines an attached string property named Watermark that XAML can set on any UIElement through
 * the static Get and Set pair; it defaults to null.
 */
using System.Windows;

namespace BrariVan.Toolbar.Login.UI
{
    public class TextBoxProperties
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxProperties),
                new PropertyMetadata(null));

        public static string GetWatermark(UIElement element)
        {
            return (string) element.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(UIElement element, string value)
        {
            element.SetValue(WatermarkProperty, value);

        }
    }
}
