using System;
using BrariVan.Common.Times;
using Xunit;

namespace BrariVan.Tests.Common
{
    public class TimeTests
    {
        private static readonly DateTime Sample = new DateTime(2021, 3, 5, 14, 30, 0, DateTimeKind.Utc);

        [Fact]
        public void Autobahn_formatter_writes_each_date_shape_in_english_with_a_gmt_suffix()
        {
            Assert.Equal("05-Mar-2021", Sample.Format(DateFormatting.Date));
            Assert.Equal("14:30:00 GMT", Sample.Format(DateFormatting.Time));
            Assert.Equal("05-Mar-2021 14:30:00 GMT", Sample.Format(DateFormatting.DateTime));
            Assert.Equal("05-Mar-2021,\n14:30:00 GMT", Sample.Format(DateFormatting.DateTimeInTwoLines));
            Assert.Throws<ArgumentOutOfRangeException>(() => Sample.Format((DateFormatting) 9));
        }

        [Fact]
        public void Autobahn_culture_prints_and_reads_its_short_date_pattern()
        {
            Assert.Equal("05-Mar-2021", Sample.ToString("d", AutobahnFormatter.Culture));
            Assert.Equal(Sample.Date, DateTime.Parse("05-Mar-2021", AutobahnFormatter.Culture));
        }
    }
}
