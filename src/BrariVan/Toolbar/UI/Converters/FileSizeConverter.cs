/*
 * WPF one-way converter that turns a byte count into display text through FileSizeHelper; null
 * stays null, and converting back throws NotSupportedException.
 */
namespace BrariVan.Toolbar.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using BrariVan.Toolbar.Foundation;

    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == value) return null;
            // Convert.ToInt64 accepts numbers and numeric strings; values it cannot convert throw.
            return FileSizeHelper.GetFileSizeRepresentation(System.Convert.ToInt64(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
