/*
 * Defines fixed date and time patterns such as 05-Mar-2024 14:30:00 GMT, plus a cloned culture
 * that uses them. The static constructor builds that culture once. InstallFormats sets it only on
 * the calling thread, so every thread that needs it must call InstallFormats itself. Format
 * ignores the thread culture and always uses the invariant culture with the chosen pattern, so
 * month names stay English.
 */
using System;
using System.Globalization;
using System.Threading;

namespace BrariVan.Common.Times {
    public static class AutobahnFormatter {
        public const string DateFormat = "dd-MMM-yyyy";
        /// <summary>
        /// 'GMT' in quotes is literal text; the value's hours are printed as they are, with no
        /// conversion to UTC.
        /// </summary>
        public const string TimeFormat = "HH:mm:ss 'GMT'";
        public const string DateTimeFormat = DateFormat + " " + TimeFormat;

        public const string DateTimeFormatInTwoLines = "dd-MMM-yyyy,\nHH:mm:ss 'GMT'";

        static AutobahnFormatter() {
            // Clones the invariant culture because InvariantCulture itself is read-only and its
            // patterns cannot be changed.
            Culture = (CultureInfo) (CultureInfo.InvariantCulture.Clone());
            Culture.DateTimeFormat.DateSeparator = "-";
            Culture.DateTimeFormat.ShortDatePattern = DateFormat;
            Culture.DateTimeFormat.ShortTimePattern = TimeFormat;
            Culture.DateTimeFormat.FullDateTimePattern = DateTimeFormat;
        }

        public static CultureInfo Culture { get; private set; }

        public static void InstallFormats() {
            Thread.CurrentThread.CurrentCulture = Culture;
        }

        public static string Format(this DateTime dateTime, DateFormatting formatting) {
            switch (formatting) {
                case DateFormatting.Date:
                    return dateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
                case DateFormatting.Time:
                    return dateTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
                case DateFormatting.DateTime:
                    return dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case DateFormatting.DateTimeInTwoLines:
                    return dateTime.ToString(DateTimeFormatInTwoLines, CultureInfo.InvariantCulture);
                default:
                    // Any DateFormatting value without a case here, including an undefined enum
                    // number, throws.
                    throw new ArgumentOutOfRangeException("formatting");
            }
        }
    }
}
