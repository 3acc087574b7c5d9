/*
 * Connects UtcTime to the base time converter: strings go through UtcTime.Parse and ToString, and
 * DateTime values are read with AssumeUtc and produced by ToDateTime.
 */
using System;

namespace BrariVan.Common.Times {
    internal class UtcTimeTypeConverter : BaseTimeTypeConverter<UtcTime> {
        protected override DateTime MakeDateTime(UtcTime utcTime) {
            return utcTime.ToDateTime();
        }

        protected override string MakeString(UtcTime utcTime) {
            return utcTime.ToString();
        }

        protected override UtcTime FromDateTime(DateTime dateTime) {
            return UtcTime.AssumeUtc(dateTime);
        }

        protected override UtcTime Parse(string s) {
            return UtcTime.Parse(s);
        }
    }
}
