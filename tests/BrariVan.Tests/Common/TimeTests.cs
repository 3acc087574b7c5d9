/*
 * Checks the date helpers: the fixed English formats with a GMT suffix, the formatter culture's
 * short date, business-day arithmetic on the system clock, the integer and epoch-millisecond
 * encodings of UtcTime, and its type converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrariVan.Common;
using BrariVan.Common.Times;
using Xunit;

namespace BrariVan.Tests.Common
{
    public class TimeTests
    {
        /// <summary>
        /// A UTC value with a non-zero time, so date-only and time-only formats visibly drop one
        /// part.
        /// </summary>
        private static readonly DateTime Sample = new DateTime(2021, 3, 5, 14, 30, 0, DateTimeKind.Utc);

        [Fact]
        public void Date_formatter_writes_each_date_shape_in_english_with_a_gmt_suffix()
        {
            Assert.Equal("05-Mar-2021", Sample.Format(DateFormatting.Date));
            Assert.Equal("14:30:00 GMT", Sample.Format(DateFormatting.Time));
            Assert.Equal("05-Mar-2021 14:30:00 GMT", Sample.Format(DateFormatting.DateTime));
            Assert.Equal("05-Mar-2021,\n14:30:00 GMT", Sample.Format(DateFormatting.DateTimeInTwoLines));
            // A value outside the enum is rejected rather than formatted.
            Assert.Throws<ArgumentOutOfRangeException>(() => Sample.Format((DateFormatting) 9));
        }

        [Fact]
        public void Formatter_culture_prints_and_reads_its_short_date_pattern()
        {
            Assert.Equal("05-Mar-2021", Sample.ToString("d", AutobahnFormatter.Culture));
            // Parsing yields only the date part, which is why it is compared with Sample.Date.
            Assert.Equal(Sample.Date, DateTime.Parse("05-Mar-2021", AutobahnFormatter.Culture));
        }

        [Fact]
        public void System_clock_counts_business_days_past_weekends_and_yearly_holidays()
        {
            IClock clock = DateTimeExtensions.SystemClock;
            var friday = new UtcTime(2021, 3, 5);
            var monday = new UtcTime(2021, 3, 8);

            // One business day from the Friday skips the weekend and lands on Monday.
            Assert.Equal(monday, clock.AddBusinessDays(friday, 1));
            // Zero days moves a weekend start to the next business day.
            Assert.Equal(monday, clock.AddBusinessDays(new UtcTime(2021, 3, 6), 0));
            // A holiday in year 1 recurs every year on its month and day.
            var holidays = new HashSet<UtcTime> { new UtcTime(1, 3, 8) };
            // With that Monday made a holiday, one day from Friday skips Saturday, Sunday and
            // Monday and lands on Tuesday. Two days lands on Wednesday.
            Assert.Equal(new UtcTime(2021, 3, 9), clock.AddBusinessDays(friday, 1, holidays));
            Assert.Equal(new UtcTime(2021, 3, 10), clock.AddBusinessDays(friday, 2, holidays));
        }

        [Fact]
        public void Server_date_numbers_and_epoch_milliseconds_round_trip_through_utc_time()
        {
            var date = new UtcTime(2021, 3, 5);

            // The server number packs day times 1,000,000 plus month times 10,000 plus year, so 5,
            // 3 and 2021 give 5032021. The number 0 decodes to Undefined.
            Assert.Equal(5032021, date.ToInt());
            Assert.Equal(date, 5032021.ToDate());
            Assert.Equal(UtcTime.Undefined, 0.ToDate());
            Assert.Equal(1614902400000L, date.ToLong());
            Assert.Equal(date, 1614902400000L.ToUtcTime());
        }

        [Fact]
        public void Type_converter_reads_text_with_an_offset_as_utc_and_gives_back_a_date_time()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(UtcTime));

            // The +02:00 offset is subtracted, so 10:00 local becomes 08:00 UTC.
            var time = (UtcTime) converter.ConvertFrom("2021-03-05T10:00:00+02:00");

            Assert.Equal(new UtcTime(2021, 3, 5, 8, 0, 0), time);
            Assert.Equal(new DateTime(2021, 3, 5, 8, 0, 0, DateTimeKind.Utc), (DateTime) converter.ConvertTo(time, typeof(DateTime)));
            // Text that cannot be parsed yields Undefined instead of throwing.
            Assert.Equal(UtcTime.Undefined, converter.ConvertFrom("not a time"));
        }
    }
}
