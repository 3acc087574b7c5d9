/*
 * Converts DateTime values to whole seconds since the Unix epoch in UTC.
 */
using System;

namespace GarlaTro.Contracts
{
    public static class DateTimeUnixTime
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static long GetCurrentUnixTime()
        {
            var dt = DateTime.UtcNow;
            return ToUnixTime(dt);
        }

        public static long ToUnixTime(this DateTime dateTime)
        {
            // Local and unspecified values are shifted to UTC first; Convert.ToInt64 rounds to
            // nearest, so 1.5 seconds gives 2.
            return Convert.ToInt64((dateTime.ToUniversalTime() - Epoch).TotalSeconds);
        }

    }
}
