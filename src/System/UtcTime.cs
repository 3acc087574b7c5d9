/*
 * A serializable UTC instant that wraps a DateTime. The wrapped value passes through
 * ToUniversalTime in the private DateTime constructor, which every construction path except
 * deserialization uses. Arithmetic returns new values. Comparison operators and CompareTo go
 * through the IDateTime interface, so LocalTime values are compared by their UTC instant, while
 * Equals compares only the wrapped DateTime. Parsing goes through DateTimeOffset with unmarked
 * text read as UTC. On failure, Parse returns the Undefined value, the bool TryParse sets it and
 * returns false, and the nullable TryParse returns null.
 */
using JetBrains.Annotations;

using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Common.Times;

using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;

namespace System
{
    [Serializable]
    [TypeConverter(typeof(UtcTimeTypeConverter))]
    public struct UtcTime : IDateTime, IEquatable<UtcTime>, IComparable, IComparable<UtcTime>, ISerializable, IFormattable
    {
        /// <summary>
        /// Undefined is one millisecond after DateTime.MinValue, so it differs both from MinValue
        /// and from default(UtcTime), which has zero ticks. The Parse and bool TryParse methods
        /// hand it out on failure.
        /// </summary>
        public static readonly UtcTime Undefined;
        public static readonly UtcTime MaxValue;
        public static readonly UtcTime MinValue;

        /// <summary>
        /// The key under which the DateTime is stored for serialization. GetObjectData and the
        /// deserialization constructor must use the same name.
        /// </summary>
        [NotNull] private const string DateTimeName = "DateTime";
        [NotNull] private readonly DateTime _datetime;

        /// <summary>
        /// Each value is built as a Utc-kind DateTime, so ToUniversalTime in the private
        /// constructor leaves the ticks untouched. A shift at these extremes would fall outside
        /// DateTime's range.
        /// </summary>
        static UtcTime()
        {
            DateTime defalt = DateTime.MinValue;
            Undefined = new UtcTime(new DateTime(defalt.AddMilliseconds(1).Ticks, DateTimeKind.Utc));

            defalt = DateTime.MaxValue;
            MaxValue = new UtcTime(new DateTime(defalt.Ticks, DateTimeKind.Utc));

            defalt = DateTime.MinValue;
            MinValue = new UtcTime(new DateTime(defalt.Ticks, DateTimeKind.Utc));
        }

        public UtcTime(int year, int month, int day)
            : this(new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc))
        {
        }

        public UtcTime(int year, int month, int day, int hour, int minute, int second)
            : this(new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc))
        {
        }

        public UtcTime(int year, int month, int day, int hour, int minute, int second, int millis)
            : this(new DateTime(year, month, day, hour, minute, second, millis, DateTimeKind.Utc))
        {
        }

        /// <summary>
        /// Deserialization restores the stored DateTime as it was, without the ToUniversalTime
        /// step.
        /// </summary>
        private UtcTime(SerializationInfo info, StreamingContext context)
        {
            _datetime = (DateTime) info.GetValue(DateTimeName, typeof(DateTime));
        }

        /// <summary>
        /// ToUniversalTime shifts Local and Unspecified values by the machine's offset and leaves
        /// Utc values unchanged. Ticks that are already UTC must therefore be marked Utc first, as
        /// AssumeUtc and the public constructors do.
        /// </summary>
        private UtcTime(DateTime datetime)
        {
            _datetime = datetime.ToUniversalTime();
        }

        public static UtcTime Now => new UtcTime(DateTime.UtcNow);

        /// <summary>
        /// This is midnight of the current UTC day, not of the local day.
        /// </summary>
        public static UtcTime Today => Now.Date;

        public static UtcTime UtcNow => Now;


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


        /// <summary>
        /// DateTime.Date keeps the Utc kind, so the constructor does not shift the truncated value.
        /// </summary>
        public UtcTime Date => new UtcTime(_datetime.Date);


        /// <summary>
        /// Both operands hold UTC values, so the result is the elapsed time between the two
        /// instants.
        /// </summary>
        public static TimeSpan operator -(UtcTime left, UtcTime right)
        {
            return left._datetime - right._datetime;
        }

        public static UtcTime operator -(UtcTime left, TimeSpan right)
        {
            return new UtcTime(left._datetime - right);
        }

        public static UtcTime operator +(UtcTime left, TimeSpan right)
        {
            return new UtcTime(left._datetime + right);
        }

        /// <summary>
        /// The relational and equality operators all go through CompareTo(UtcTime), which boxes the
        /// right operand and compares through IDateTime.
        /// </summary>
        public static bool operator >(UtcTime left, UtcTime right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(UtcTime left, UtcTime right)
        {
            return left.CompareTo(right) >= 0;
        }

        public static bool operator <=(UtcTime left, UtcTime right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator ==(UtcTime left, UtcTime right)
        {
            return left.CompareTo(right) == 0;
        }

        public static bool operator !=(UtcTime left, UtcTime right)
        {
            return !(left == right);
        }

        public static bool operator <(UtcTime left, UtcTime right)
        {
            return left.CompareTo(right) < 0;
        }

        public static implicit operator LocalTime(UtcTime utc) => utc.ToLocalTime();

        public static explicit operator DateTime(UtcTime utc) => utc.ToDateTime();

        /// <summary>
        /// Keeps the ticks and only relabels them as UTC. For example, a Local DateTime reading
        /// 10:00 becomes 10:00 UTC, not the converted instant.
        /// </summary>
        public static UtcTime AssumeUtc([NotNull] DateTime dateTime)
        {
            return new UtcTime(new DateTime(dateTime.Ticks, DateTimeKind.Utc));
        }


        public static UtcTime Parse([NotNull] string time)
        {
            UtcTime? parsed = TryParse(time);
            // Bad text does not throw. Callers detect failure by comparing the result with
            // Undefined.
            return (parsed != null) ? (UtcTime) parsed : Undefined;
        }

        public static bool TryParse(string value, out UtcTime time)
        {
            UtcTime? parsed = TryParse(value);

            if (parsed == null)
            {
                time = Undefined;
                return false;
            }
            else
            {
                time = parsed.Value;
                return true ;
            }
        }


        public static UtcTime? TryParse(string value)
        {
            DateTimeOffset offset;
            // The text is parsed with the current culture. Because of AssumeUniversal, text
            // without an offset is read as UTC, while text with an offset is converted; for
            // example, 10:00 +02:00 gives 08:00 UTC.
            if (DateTimeOffset.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal,
                                        out offset))
            {
                // UtcDateTime has the Utc kind, so the private constructor keeps it as it is.
                return new UtcTime(offset.ToUniversalTime().UtcDateTime);
            }
            return null;
        }

        public UtcTime TruncateMilliseconds()
        {
            // Rebuilding from the calendar fields drops the milliseconds and any sub-millisecond
            // ticks. For example, 10:00:05.789 becomes 10:00:05.000.
            return new UtcTime(_datetime.Year, _datetime.Month, _datetime.Day, _datetime.Hour, _datetime.Minute,
                               _datetime.Second);
        }

        /// <summary>
        /// DateTime.Add throws ArgumentOutOfRangeException when the result would pass
        /// DateTime.MinValue or MaxValue. The Utc kind carries over, so no shift happens in the
        /// constructor; the same holds for the other Add methods.
        /// </summary>
        public UtcTime Add(TimeSpan value)
        {
            DateTime dateTime = _datetime.Add(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddDays(double value)
        {
            DateTime dateTime = _datetime.AddDays(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddHours(double value)
        {
            DateTime dateTime = _datetime.AddHours(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddMilliseconds(double value)
        {
            DateTime dateTime = _datetime.AddMilliseconds(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddMinutes(double value)
        {
            DateTime dateTime = _datetime.AddMinutes(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddMonths(int months)
        {
            // DateTime.AddMonths clamps the day to the length of the target month. For example,
            // January 31 plus one month gives the last day of February.
            DateTime dateTime = _datetime.AddMonths(months);
            return new UtcTime(dateTime);
        }

        public UtcTime AddSeconds(double value)
        {
            DateTime dateTime = _datetime.AddSeconds(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddTicks(long value)
        {
            DateTime dateTime = _datetime.AddTicks(value);
            return new UtcTime(dateTime);
        }

        public UtcTime AddYears(int value)
        {
            DateTime dateTime = _datetime.AddYears(value);
            return new UtcTime(dateTime);
        }

        public bool Equals(UtcTime value) => value._datetime.Equals(_datetime);

        /// <summary>
        /// Boxes the value and reuses CompareTo(object), so UtcTime and LocalTime are ordered by
        /// the same code.
        /// </summary>
        public int CompareTo(UtcTime value) => CompareTo((object) value);

        /// <summary>
        /// The text is produced by AutobahnFormatter using the DateFormatting.DateTime choice.
        /// </summary>
        public override string ToString() => ToString(DateFormatting.DateTime);

        public string ToString(string format, IFormatProvider provider)
        {
            return _datetime.ToString(format, provider);
        }

        public string ToString(DateFormatting formatting)
        {
            return AutobahnFormatter.Format(_datetime, formatting);
        }


        /// <summary>
        /// Any IDateTime is first converted to UTC and then compared by the wrapped DateTime. Null
        /// and every other type return -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var dateTime = obj as IDateTime;

            if (dateTime == null)
            {
                return -1;
            }

            UtcTime value = dateTime.ToUtc();

            return _datetime.CompareTo(value._datetime);
        }

        /// <summary>
        /// A UtcTime is already UTC, so CompareTo can use it without any conversion.
        /// </summary>
        UtcTime IDateTime.ToUtc() => this;

        public DateTime ToDateTime() => _datetime;

        public LocalTime ToLocalTime() => new LocalTime(this);


        public override bool Equals(object value)
        {
            if (value == null)
                return false;
            // Unlike CompareTo, which returns 0 for a LocalTime at the same instant, Equals
            // requires the exact UtcTime type.
            if (value.GetType() != typeof(UtcTime))
                return false;
            return Equals((UtcTime) value);
        }

        /// <summary>
        /// Hashes the same DateTime that Equals compares, so equal values hash equal.
        /// </summary>
        public override int GetHashCode()
            => _datetime.GetHashCode();


        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the DateTime under the same name that the private deserialization constructor
            // reads.
            info.AddValue(DateTimeName, _datetime);
        }
    }
}
