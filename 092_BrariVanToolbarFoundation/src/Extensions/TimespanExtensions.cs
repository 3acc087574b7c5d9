using System;
using System.Globalization;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class TimeSpanExtensions
    {
        public static string ToMillisecondsString(this TimeSpan timeSpan)
        {
            // Drops fractional milliseconds, so 1.9 ms gives "1". Invariant culture keeps the
            // digits unformatted.
            return ((long)timeSpan.TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
        }
    }
}
