using System;
using System.Globalization;
using System.Windows.Data;
using BrariVan.Common;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter does convert and convertBack operations that use SourceConverter in inverted mode
    /// </summary>
    public class DelegetingInvertedConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets converter that will be called in invert mode
        /// </summary>
        public IValueConverter? SourceConverter { get; set; }

        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Throws if no source converter is set.
            Guard.IsNotNull(SourceConverter);
            // Convert maps to the source's ConvertBack, so the source's back direction must work.
            return SourceConverter.ConvertBack(value, targetType, parameter, culture);
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            Guard.IsNotNull(SourceConverter);
            // ConvertBack maps to the source's forward Convert with the same arguments.
            return SourceConverter.Convert(value, targetType, parameter, culture);
        }
    }
}
