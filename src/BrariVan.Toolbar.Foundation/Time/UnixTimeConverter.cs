using System;

namespace BrariVan.Toolbar.Foundation.Time
{
    /// <summary>
    /// Helper for converting Unix timestamps.
    /// </summary>
    public static class UnixTimeConverter
    {
        /// <summary>
        /// The epoch is marked Utc so subtracting it from DateTime.UtcNow gives a true offset; a
        /// Local or Unspecified input is subtracted as if it were UTC.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// A zero offset makes this the same instant as UnixEpoch, for the DateTimeOffset
        /// overloads.
        /// </summary>
        private static readonly DateTimeOffset UnixEpochOffset = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Gets the current Unix timestamp (in milliseconds).
        /// </summary>
        public static long GetCurrentUnixTimestampMillis()
        {
            // The cast truncates toward zero, so 1.9 ms past the epoch becomes 1.
            return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Converts a Unix timestamp (in milliseconds) to a DateTime.
        /// </summary>
        public static DateTime DateTimeFromUnixTimestampMillis(long millis)
        {
            // The result has DateTimeKind.Utc; 1000 gives 1970-01-01 00:00:01 UTC.
            return UnixEpoch.AddMilliseconds(millis);
        }

        /// <summary>
        /// Gets the current Unix timestamp (in seconds).
        /// </summary>
        public static long GetCurrentUnixTimestampSeconds()
        {
            // Truncates like the millisecond version, so 59.9 s becomes 59.
            return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Converts a Unix timestamp (in seconds) to a DateTime.
        /// </summary>
        public static DateTime DateTimeFromUnixTimestampSeconds(long seconds)
        {
            return UnixEpoch.AddSeconds(seconds);
        }
        
        /// <summary>
        /// Converts a Unix timestamp (in seconds) to a DateTimeOffset.
        /// </summary>
        public static DateTimeOffset DateTimeOffsetFromUnixTimestampSeconds(long seconds)
        {
            return UnixEpochOffset.AddSeconds(seconds);
        }

        /// <summary>
        /// Gets the Unix timestamp (in milliseconds) from a UTC DateTime.
        /// </summary>
        public static long GetUnixTimestampMillis(DateTime utcDate)
        {
            // The caller must pass a UTC value; the Kind is not checked or converted here.
            return (long)(utcDate - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Gets the Unix timestamp (in seconds) from a UTC DateTime.
        /// </summary>
        public static long GetUnixTimestampSeconds(DateTime utcDate)
        {
            return (long)(utcDate - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Gets the Unix timestamp (in seconds) from a UTC DateTimeOffset.
        /// </summary>
        /// <remarks>using 2 methods for subtraction, in order to have overloads working</remarks>
        public static long GetUnixTimestampSeconds(DateTimeOffset dateTime)
        {
            // Normalising to UTC first keeps the result independent of the input's offset.
            return (long)(dateTime.ToUniversalTime() - UnixEpochOffset).TotalSeconds;
        }
    }
}
