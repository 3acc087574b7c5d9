/*
 * Turns loosely typed date text into a UtcTime by trying, in a fixed order, a weekday name, a
 * day-month-year date, a day and month, and then a month and year. Every pattern list is built
 * once in static fields by crossing day, month, year and separator tokens. Each attempt runs
 * DateTime.TryParseExact against a whole list. Two extra spelled-out month names are matched as
 * quoted literals and then shifted by a stored month count. A default date anchors weekday names
 * and dates typed without a year.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace BrariVan.Controls.DateBox
{
    public class BrokenDateParser : IBrokenDateParser
    {
        /// <summary>
        /// Month tokens are numeric with and without a leading zero, then the culture's abbreviated
        /// and full month names; GetFormatCollectionWithoutYear tells the two groups apart by token
        /// length.
        /// </summary>
        private static readonly string[] Months = new[] { "MM", "M", "MMM", "MMMM" };
        private static readonly string[] Days = new[] { "dd", "d" };
        private static readonly string[] Years = new[] { "y", "yy", "yyy", "yyyy" };
        /// <summary>
        /// The slash is quoted so it matches a literal slash; unquoted, '/' in a custom format
        /// stands for the culture's date separator.
        /// </summary>
        private static readonly string[] Separators = new[] { "-", "'/'", ".", " ", "_" };
        /// <summary>
        /// Wraps a custom month name in quotes so TryParseExact treats it as literal text rather
        /// than format specifiers.
        /// </summary>
        private const string EscapedMonthNameFormat = "'{0}'";
        private const string FebruaryName = "FEBUARY";
        private const string SepetemberName = "SEPT";

        /// <summary>
        /// 2 day tokens × 4 month tokens × 4 year tokens × 5 separators gives 160 day-first
        /// patterns such as dd'/'MMM'/'yyyy.
        /// </summary>
        private static readonly string[] StandartFormatCollectionWithYear = GetFormatCollectionWithYear(Months).ToArray();
        private static readonly string[] StandartFormatCollectionWithoutYear = GetFormatCollectionWithoutYear(Months).ToArray();

        /// <summary>
        /// Each pair holds a literal month name and the number of months added to the parsed date
        /// once a pattern containing that literal matches.
        /// </summary>
        private static readonly Tuple<string, int>[] CustomMonthNames =
        {
            new Tuple<string, int>(FebruaryName, 1),
            new Tuple<string, int>(SepetemberName, 8)
        };

        /// <summary>
        /// Each custom name gets its own pattern list, built with the quoted name in place of the
        /// month token and paired with that name's month offset.
        /// </summary>
        private static readonly Tuple<string[], int>[] CustomMonthWithYearFormats = CustomMonthNames.Select(m => new Tuple<string[], int>(GetFormatCollectionWithYear(new[] { string.Format(EscapedMonthNameFormat, m.Item1) }).ToArray(), m.Item2)).ToArray();
        private static readonly Tuple<string[], int>[] CustomMonthWithoutYearFormats = CustomMonthNames.Select(m => new Tuple<string[], int>(GetFormatCollectionWithoutYear(new[] { string.Format(EscapedMonthNameFormat, m.Item1) }).ToArray(), m.Item2)).ToArray();

        private static readonly string[] StandardMonthYearFormats = GetMonthYearFormatCollection(Months).ToArray();
        private static readonly IEnumerable<Tuple<string[], int>> CustomMonthYearFormats = CustomMonthNames.Select(m => new Tuple<string[], int>(GetMonthYearFormatCollection(new[] { string.Format(EscapedMonthNameFormat, m.Item1) }).ToArray(), m.Item2));

        /// <summary>
        /// Parses a day of week, a full date, a day and month, or a month and year.
        /// A day and month without year is placed in the year of the default date,
        /// or in the following year if it would lie before the default date.
        /// </summary>
        public bool TryParse(string dateText, UtcTime defaultDate, CultureInfo cultureInfo, out UtcTime parsedDate)
        {
            parsedDate = default(UtcTime);
            if (string.IsNullOrEmpty(dateText))
            {
                return false;
            }

            // Upper-casing lets the text compare equal to the upper-cased weekday names in
            // TryParseDayOfWeek and to the upper-case custom month literals.
            dateText = dateText.Trim().ToUpper();

            // Weekday names are tried first, so text such as MON never reaches the date patterns.
            if (TryParseDayOfWeek(dateText, defaultDate, cultureInfo, out parsedDate))
            {
                return true;
            }

            if (TryParseExactCustom(dateText, StandartFormatCollectionWithYear, CustomMonthWithYearFormats, cultureInfo, out parsedDate))
            {
                return true;
            }

            if (TryParseExactCustom(dateText, StandartFormatCollectionWithoutYear, CustomMonthWithoutYearFormats, cultureInfo, out parsedDate))
            {
                // The parsed year is discarded and the default date's year is used instead.
                // Example: with default 10 June 2024, the text 05/03 matches dd'/'MM as 5 March
                // 2024, which lies before the default and so becomes 5 March 2025.
                parsedDate = new UtcTime(defaultDate.Year, parsedDate.Month, parsedDate.Day);

                if (parsedDate < defaultDate)
                {
                    parsedDate = parsedDate.AddYears(1);
                }

                return true;
            }

            if (TryParseExactCustom(dateText, StandardMonthYearFormats, CustomMonthYearFormats, cultureInfo, out parsedDate))
            {
                return true;
            }

            return false;
        }

        private static bool TryParseExactCustom(string dateText, string[] standardFormats, IEnumerable<Tuple<string[], int>> customFormats, IFormatProvider cultureInfo, out UtcTime parsedDate)
        {
            // Standard patterns are tried before custom ones; custom lists are tried in
            // CustomMonthNames order, and the first match returns.
            if (TryParseExactCore(dateText, standardFormats, cultureInfo, out parsedDate))
            {
                return true;
            }

            foreach (var customFormat in customFormats)
            {
                if (TryParseExactCore(dateText, customFormat.Item1, cultureInfo, out parsedDate))
                {
                    // A pattern with a literal month name carries no month token, so the month is
                    // adjusted here by the pair's offset.
                    parsedDate = parsedDate.AddMonths(customFormat.Item2);
                    return true;
                }
            }

            return false;
        }

        private static bool TryParseExactCore(string dateText, string[] formats, IFormatProvider cultureInfo,
            out UtcTime parsedDate)
        {
            parsedDate = default(UtcTime);
            DateTime date;
            if (
                DateTime.TryParseExact(dateText, formats, cultureInfo,
                    DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal,
                    out date))
            {
                // With AssumeUniversal alone, TryParseExact returns the value converted to local
                // time; ToUniversalTime converts it back, so the clock values the user typed come
                // out as UTC.
                parsedDate = UtcTime.AssumeUtc(date.ToUniversalTime());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Produces series like DD/MMM/YYYY, DD-MM-YY
        /// </summary>
        private static IEnumerable<string> GetFormatCollectionWithYear(IEnumerable<string> monthNames)
        {
            return from day in Days
                   from month in monthNames
                   from year in Years
                   from separator in Separators
                   select day + separator + month + separator + year;
        }

        /// <summary>
        /// Produces series like DD/MM, DD-MMM, MMM-DD
        /// </summary>
        private static IEnumerable<string> GetFormatCollectionWithoutYear(IEnumerable<string> monthNames)
        {
            foreach (var month in monthNames)
            {
                foreach (var day in Days)
                {
                    foreach (var separator in Separators)
                    {
                        // Day-first order is produced for every month token. Month-first order is
                        // produced only for tokens of three or more characters, which covers MMM,
                        // MMMM and the quoted custom names but not M or MM. Example: MAR 5 matches
                        // MMM d with the space separator, while numeric text such as 03 05 is only
                        // read day first.
                        yield return day + separator + month;

                        if (month.Length >= 3)
                        {
                            yield return month + separator + day;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces series like MM-YYYY, MMM-YYY
        /// </summary>
        private static IEnumerable<string> GetMonthYearFormatCollection(IEnumerable<string> monthNames)
        {
            foreach (var monthName in monthNames)
            {
                foreach (var separator in Separators)
                {
                    // Only three- and four-digit years are accepted here, so text such as 03-24 is
                    // not read as a month and year.
                    yield return monthName + separator + "yyy";
                    yield return monthName + separator + "yyyy";
                }
            }
        }

        private static string GetFullDayName(DateTime date, IFormatProvider cultureInfo)
        {
            return date.ToString("dddd", cultureInfo).ToUpper();
        }

        private static string GetShortDayName(DateTime date, IFormatProvider cultureInfo)
        {
            return date.ToString("ddd", cultureInfo).ToUpper();
        }

        private static bool TryParseDayOfWeek(string dateText, UtcTime defaultDate, IFormatProvider cultureInfo, out UtcTime parsedDate)
        {
            parsedDate = default(UtcTime);
            // Checks the seven days after the default date but never the default date itself, so
            // the default date's own weekday gives the date one week later. Example: with the
            // default on a Monday, MON matches at i = 7.
            for (var i = 1; i <= 7; i++)
            {
                var date = defaultDate.AddDays(i);

                var d = date.ToDateTime();
                // Both the culture's abbreviated and full weekday names are accepted, upper-cased
                // to match the upper-cased input.
                if (dateText == GetShortDayName(d, cultureInfo) || dateText == GetFullDayName(d, cultureInfo))
                {
                    parsedDate = date;
                    return true;
                }
            }

            return false;
        }
    }
}
