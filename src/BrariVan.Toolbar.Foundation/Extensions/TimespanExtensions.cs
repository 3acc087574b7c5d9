using System;
using System.Globalization;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The given number of seconds as a TimeSpan, e.g. 5.Seconds().
        /// </summary>
        public static TimeSpan Seconds(this int seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// The given number of minutes as a TimeSpan, e.g. 1.5.Minutes().
        /// </summary>
        public static TimeSpan Minutes(this double minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        public static string ToMillisecondsString(this TimeSpan timeSpan)
        {
            // Drops fractional milliseconds, so 1.9 ms gives "1". Invariant culture keeps the
            // digits unformatted.
            return ((long)timeSpan.TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
        }
    }
}
