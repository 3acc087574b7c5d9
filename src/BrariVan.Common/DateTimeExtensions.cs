/*
 * Converts UtcTime values to and from two compact forms. One is an int whose digits hold day,
 * month and year. The other is a long count of milliseconds from 1 January 1970. The class also
 * exposes one shared Clock instance through SystemClock.
 */
using System;
using BrariVan.Common.Helpers;
using BrariVan.Common.Times;

namespace BrariVan.Common {
    public static class DateTimeExtensions {
        private static readonly IClock Clock = new Clock();
        private static readonly UtcTime Day0 = new UtcTime(1970, 01, 01);

        public static IClock SystemClock => Clock;

        public static int ToInt(this UtcTime localTime) {
            var hdt = localTime.ToDateTime();
            // Packs the date as DDMMYYYY digits: 15 March 2024 gives 2024 + 3*10000 + 15*1000000 =
            // 15032024.
            return hdt.Year + hdt.Month * 10000 + hdt.Day * 10000 * 100;
        }

        public static long ToLong(this UtcTime localTime) {
            return (long) (localTime - Day0).TotalMilliseconds;
        }

        public static UtcTime ToUtcTime(this long utcMillis) {
            return Day0.AddMilliseconds(utcMillis);
        }

        public static UtcTime ToDate(this int serverDateRepresentation) {
            // Unpacks the ToInt layout: 15032024 gives year 2024, then 1503 gives month 3, then 15
            // gives day 15. If any part is below 1, as with an input of 0, the result is
            // UtcTime.Undefined.
            int y = serverDateRepresentation % 10000;
            serverDateRepresentation /= 10000;
            int m = serverDateRepresentation % 100;
            serverDateRepresentation /= 100;
            var d = serverDateRepresentation % 100;

            if (y < 1 || m < 1 || d < 1) {
                return UtcTime.Undefined;
            }

            return new UtcTime(y, m, d);
        }

        public static bool IsWeekend(this UtcTime date) {
            return date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday;
        }
    }
}
