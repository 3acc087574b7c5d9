/*
 * Returns the current local time, the current UTC time and the local time zone.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Time
{
    internal class DateTimeService : IDateTimeService
    {
        public DateTimeOffset Now()
        {
            return DateTimeOffset.Now;
        }

        public DateTimeOffset UtcNow()
        {
            return DateTimeOffset.UtcNow;
        }

        public TimeZoneInfo GetTimeZone()
        {
            return TimeZoneInfo.Local;
        }
    }
}
