/*
 * Multi-binding converter that picks between two styles: values[0] must be a bool, values[1] the
 * primary style and values[2] the secondary; true returns the primary style and false the
 * secondary.
 */
using System;
using System.Windows;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    public class StyleSelectorConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isNextPrimary = (bool)values[0];
            var primaryStyle = values[1] as Style;
            var secondaryStyle = values[2] as Style;

            if (!isNextPrimary)
                return secondaryStyle;
            else
                return primaryStyle;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // A binding that writes back would hit this throw, so the converter suits only one-way
            // bindings.
            throw new NotSupportedException();
        }
    }
}
