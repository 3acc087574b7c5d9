/*
 * Reports the current time as local and UTC DateTimeOffset values, plus the time zone.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Time
{
    public interface IDateTimeService
    {
        DateTimeOffset Now();

        DateTimeOffset UtcNow();

        TimeZoneInfo GetTimeZone();
    }
}
