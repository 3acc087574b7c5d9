using System;
using System.Globalization;
using System.Windows.Data;
using BrariVan.Common.Times;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Simple date to string and back converter
    /// </summary>
    public sealed class DateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Date Converter
        /// </summary>
        public static readonly DateTimeToStringConverter Date = new DateTimeToStringConverter { DateFormatting = DateFormatting.Short };
        
        /// <summary>
        /// Time Converter
        /// </summary>
        public static readonly DateTimeToStringConverter Time = new DateTimeToStringConverter { DateFormatting = DateFormatting.Time };
        
        /// <summary>
        /// Date Time Converter
        /// </summary>
        public static readonly DateTimeToStringConverter DateTime = new DateTimeToStringConverter { DateFormatting = DateFormatting.Medium };

        /// <summary>
        /// Date Time Converter
        /// </summary>
        public static readonly DateTimeToStringConverter DateTime2 = new DateTimeToStringConverter { DateFormatting = DateFormatting.Long };
        
        /// <summary>
        /// Number converter
        /// </summary>
        public static readonly DateTimeToStringConverter Number = new DateTimeToStringConverter();

        /// <summary>
        /// Create converter by default
        /// </summary>
        public DateTimeToStringConverter()
        {
            // Default is Medium, so Number and any unconfigured instance format the same as
            // DateTime.
            this.DateFormatting = DateFormatting.Medium;
        }

        /// <summary>
        /// Gets or sets date formatting which used by converter
        /// </summary>
        public DateFormatting DateFormatting { get; set; }

        #region IValueConverter Members

        /// <summary>
        /// Convert to string
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // LocalTime is turned into UTC first so both kinds share one formatting path.
            if (value is LocalTime)
            {
                value = ((LocalTime)value).ToUtc();
            }

            if (value is UtcTime)
            {
                return ((UtcTime)value).ToString(this.DateFormatting);
            }

            // Any other type goes through unchanged.
            return value;
        }

        /// <summary>
        /// Convert back from string to Date
        /// </summary>
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Input that is not a string, null included, returns null.
            var dateString = value as string;
            if (dateString == null)
            {
                return null;
            }

            // Only UtcTime targets are handled; text that cannot be parsed yields null.
            if (targetType == typeof(UtcTime) || targetType == typeof(UtcTime?))
            {
                return DateTimeConverter.Convert(dateString, culture ?? CultureInfo.CurrentCulture);
            }

            // Any other target type throws instead of returning the unconverted value.
            throw new NotSupportedException(string.Format("Cannot convert string to {0}", targetType));
        }

        #endregion
    }
}
