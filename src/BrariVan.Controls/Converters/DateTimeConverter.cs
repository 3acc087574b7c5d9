/*
 * Parses user-typed date text into a UtcTime, or returns null. A static constructor builds a list
 * of day-first exact patterns once, and these are tried with the invariant culture. Only when none
 * matches does a culture-aware parse run. Both paths treat text without an offset as UTC.
 */
using System;
using System.Globalization;
using System.Linq;

namespace BrariVan.Controls.Converters
{
    internal sealed class DateTimeConverter
    {
        /// <summary>
        /// Placeholders are day, month, year and separator, so one entry becomes, for example,
        /// "d/M/yyyy".
        /// </summary>
        private const string DateFormat = "{0}{3}{1}{3}{2}";
        /// <summary>
        /// Yearless layout is day, separator, month, as in "dd.MM".
        /// </summary>
        private const string DateFormatWhithoutYear = "{0}{2}{1}";

        /// <summary>
        /// Static field initializers run before this body, so the arrays declared below are already
        /// filled when the formats are built.
        /// </summary>
        static DateTimeConverter()
        {
            PrepareCustomFormats();
        }

        public static UtcTime? Convert(string dateString, CultureInfo culture)
        {
            DateTime date;
            // AssumeUniversal reads offset-free text as UTC but returns local time, so
            // ToUniversalTime converts it back.
            if (DateTime.TryParseExact(dateString, customFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeUniversal, out date))
            {
                return UtcTime.AssumeUtc(date.ToUniversalTime());
            }
            
            if (DateTime.TryParse(dateString, culture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeUniversal, out date))
            {
                return UtcTime.AssumeUtc(date.ToUniversalTime());
            }
            
            return null;
        }

        private static void PrepareCustomFormats()
        {
            // The cross product gives 2 days × 4 months × 5 years × 4 separators = 160 patterns,
            // and an empty year selects the yearless layout.
            customFormats = (from day in Days
                             from month in Months
                             from a in Years.Select(year => new { day, month, year })
                             from separator in Separators
                             select a.year != string.Empty
                                        ? string.Format(DateFormat, a.day, a.month, a.year, separator)
                                        : string.Format(DateFormatWhithoutYear, a.day, a.month, separator))
                .ToArray();
        }

        private static readonly string[] Months = { "M", "MM", "MMM", "MMMM" };
        private static readonly string[] Days = { "d", "dd" };
        private static readonly string[] Years = { string.Empty, "y", "yy", "yyy", "yyyy" };
        private static readonly string[] Separators = { "/", " ", ".", "-" };

        private static string[] customFormats;
    }
}
