/*
 * Builds a frozen rounded-rectangle clip from a bound width, height and CornerRadius, for use
 * through a multi-binding. Sizes below double.Epsilon give an empty geometry, and any other input
 * yields DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Combination of width, height and CornerRadius for correct Clip Geometry of border element
    /// </summary>
    public class BorderClipConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All three values must be present, in this order and with these exact types; anything
            // else falls through to UnsetValue so the binding uses its fallback.
            if (values != null && values.Length == 3 && values[0] is double width && values[1] is double height && values[2] is CornerRadius cornerRadius)
            {
                // Zero or negative sizes produce an empty clip rather than a degenerate rectangle.
                if (width < double.Epsilon || height < double.Epsilon)
                    return Geometry.Empty;
                // Only the top-left radius is read, and it is used as both the X and Y radius of
                // every corner.
                var geometry = new RectangleGeometry(new Rect(0, 0, width, height), cornerRadius.TopLeft, cornerRadius.TopLeft);
                // Freezing makes the geometry unchangeable, so WPF can share it and skips change
                // tracking.
                geometry.Freeze();
                return geometry;
            }
            else
                return DependencyProperty.UnsetValue;
        }

        /// <inheritdoc/>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
