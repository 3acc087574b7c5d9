using System;
using System.Globalization;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time as log lines write it: date and time to the millisecond.
        /// </summary>
        public static string ToLogFormat(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
