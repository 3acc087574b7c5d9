using System;
using System.Globalization;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time as the log lines write it, to the millisecond.
        /// </summary>
        public static string ToLogFormat(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
