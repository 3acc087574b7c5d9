/*
 * WPF multi-binding converter that builds a Rect from two bound doubles (width, height) and an
 * optional two-item list parameter for the origin. Input of the wrong count or type becomes zero
 * rather than failing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarlaTro.Magneto.Converters
{
    internal sealed class WidthAndHeightToRectConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double width = 0;
            double height = 0;
            if (values != null && values.Length == 2)
            {
                // A boxed int fails the double? cast and becomes 0, so the bound sources must
                // supply doubles.
                width = (values[0] as double?).GetValueOrDefault();
                height = (values[1] as double?).GetValueOrDefault();
            }

            double top = 0;
            double left = 0;
            var listParam = parameter as System.Collections.IList;
            if (listParam != null && listParam.Count == 2)
            {
                top = (listParam[0] as double?).GetValueOrDefault();
                left = (listParam[1] as double?).GetValueOrDefault();
            }
        
            // The first parameter item becomes X and the second Y: values {200, 100} with
            // parameter {10, 20} give Rect(10, 20, 200, 100).
            return new Rect(top, left, width, height);
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
