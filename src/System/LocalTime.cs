/*
 * A local-time value that stores its instant as a UtcTime and also keeps that instant converted
 * into the machine's time zone. Calendar properties and ToString read the converted DateTime.
 * Arithmetic, equality and ordering work on the UTC instant, and each Add method returns a new
 * LocalTime built from the shifted UtcTime. Parse and AssumeLocal turn a local clock reading into
 * UTC by subtracting the zone's BaseUtcOffset, which is its standard offset without
 * daylight-saving adjustment.
 */
using JetBrains.Annotations;

using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Common.Times;

using System.ComponentModel;
using System.Globalization;

namespace System
{
    [TypeConverter(typeof(LocalTimeTypeConverter))]
    public struct LocalTime : IDateTime, IEquatable<LocalTime>, IComparable, IComparable<LocalTime>
    {
        [NotNull] private readonly UtcTime _utc;
        [NotNull] private readonly DateTime _datetime;

        /// <summary>
        /// Read once when the type is initialised. Every LocalTime is converted with this zone.
        /// </summary>
        [NotNull] private static readonly TimeZoneInfo TimeZone = TimeZoneInfo.Local;


        public LocalTime([NotNull] UtcTime utc)
        {
            _utc = utc;
            // The UtcTime holds a Utc-kind DateTime, which ConvertTimeFromUtc accepts. The result
            // is the wall-clock reading that the computed properties and ToString use.
            _datetime = TimeZoneInfo.ConvertTimeFromUtc(utc.ToDateTime(), TimeZone);
        }

        public static LocalTime Now => new LocalTime(UtcTime.Now);


        public int Day => _datetime.Day;

        public DayOfWeek DayOfWeek => _datetime.DayOfWeek;


        public int DayOfYear => _datetime.DayOfYear;

        public int Hour => _datetime.Hour;

        public int Millisecond => _datetime.Millisecond;

        public int Minute => _datetime.Minute;

        public int Month => _datetime.Month;

        public int Second => _datetime.Second;

        public long Ticks => _datetime.Ticks;

        public TimeSpan TimeOfDay => _datetime.TimeOfDay;

        public int Year => _datetime.Year;


        public LocalTime Date => new LocalTime(_utc.Date);


        public static LocalTime Parse([NotNullAttribute] string time)
        {
            // UtcTime.Parse reads text without an offset as UTC, and the subtraction then moves it
            // to the UTC instant of that local reading. For example, in a zone with a +2h offset,
            // the text 10:00 parses as 10:00 UTC, becomes 08:00 UTC and is shown as 10:00 local.
            UtcTime utcTime = UtcTime.Parse(time);
            TimeSpan baseUtcOffset = TimeZone.BaseUtcOffset;
            utcTime = utcTime.Add(-baseUtcOffset);
            return new LocalTime(utcTime);
        }

        public static implicit operator UtcTime(LocalTime local) => local.ToUtc();


        public static LocalTime AssumeLocal([NotNull] DateTime value)
        {
            // Only the ticks of value count, because AssumeUtc ignores its Kind. The base offset
            // is subtracted first, so the resulting instant shows the same clock reading in local
            // time.
            return new LocalTime(UtcTime.AssumeUtc(value.Add(-TimeZone.BaseUtcOffset)));
        }

        public LocalTime Add(TimeSpan value)
        {
            UtcTime utc = _utc.Add(value);
            return new LocalTime(utc);
        }

        public LocalTime AddDays(double value)
        {
            UtcTime utc = _utc.AddDays(value);
            return new LocalTime(utc);
        }

        public LocalTime AddHours(double value)
        {
            UtcTime utc = _utc.AddHours(value);
            return new LocalTime(utc);
        }

        public LocalTime AddMilliseconds(double value)
        {
            UtcTime utc = _utc.AddMilliseconds(value);
            return new LocalTime(utc);
        }

        public LocalTime AddMinutes(double value)
        {
            UtcTime utc = _utc.AddMinutes(value);
            return new LocalTime(utc);
        }

        public LocalTime AddMonths(int months)
        {
            UtcTime utc = _utc.AddMonths(months);
            return new LocalTime(utc);
        }

        public LocalTime AddSeconds(double value)
        {
            UtcTime utc = _utc.AddSeconds(value);
            return new LocalTime(utc);
        }

        public LocalTime AddTicks(long value)
        {
            UtcTime utc = _utc.AddTicks(value);
            return new LocalTime(utc);
        }

        public LocalTime AddYears(int value)
        {
            UtcTime utc = _utc.AddYears(value);
            return new LocalTime(utc);
        }

        /// <summary>
        /// The LocalTime argument converts to its UtcTime through the implicit operator, so the
        /// comparison is made by instant.
        /// </summary>
        public int CompareTo(LocalTime value) => _utc.CompareTo(value);


        /// <summary>
        /// Uses the cached local DateTime with a fixed pattern: two-digit day, abbreviated month
        /// name, four-digit year, and 24-hour time, in invariant culture.
        /// </summary>
        public override string ToString()
            => _datetime.ToString("dd-MMM-yyyy, HH:mm:ss", CultureInfo.InvariantCulture);


        /// <summary>
        /// Only the UTC instants are compared. The cached local DateTime follows from the instant
        /// and the single static zone, so it adds nothing to the comparison.
        /// </summary>
        public bool Equals(LocalTime value) => value._utc.Equals(_utc);


        public override bool Equals(object value)
        {
            if (value == null) return false;
            // The exact type check means a boxed UtcTime is never equal to a LocalTime, even when
            // both hold the same instant.
            if (value.GetType() != typeof(LocalTime)) return false;
            return Equals((LocalTime) value);
        }

        /// <summary>
        /// Both fields come from the same instant through one static zone, so values that are equal
        /// also hash equal.
        /// </summary>
        public override int GetHashCode()
            => HashCodeHelper.GetHashCode(_utc, _datetime);

        /// <summary>
        /// Delegates to UtcTime.CompareTo(object), which accepts any IDateTime, LocalTime included,
        /// and returns -1 for anything else.
        /// </summary>
        public int CompareTo(object obj) => _utc.CompareTo(obj);

        public UtcTime ToUtc() => _utc;
    }
}
