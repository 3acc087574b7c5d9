/*
 * Turns a bound value into another type through the TypeConverter passed as the converter
 * parameter, and converts back through the same converter, returning UnsetValue whenever that
 * converter reports it cannot handle the types.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter from (mostly) <see cref="String"/> <see paramref="value"/> to any instance of admissible object (via provided <see cref="TypeConverter"/>)
    /// </summary>
    public class TypeConverterToValueConverter : IValueConverter
    {
        public Object Convert (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            TypeConverter converter = GetConverter (parameter);
            
            // A null value, or one whose type the converter cannot read, yields UnsetValue.
            if (value != null && converter.CanConvertFrom (value.GetType()))
            {
                return converter.ConvertFrom (value);
            }

            return DependencyProperty.UnsetValue;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            TypeConverter converter = GetConverter (parameter);

            if (converter.CanConvertTo (targetType))
            {
                return converter.ConvertTo (value, targetType);
            }

            return DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// The parameter must be a TypeConverter instance; both directions depend on it.
        /// </summary>
        private static TypeConverter GetConverter (Object parameter) { return (TypeConverter)parameter; }
    }
}
