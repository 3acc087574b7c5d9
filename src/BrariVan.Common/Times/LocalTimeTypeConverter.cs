using System;

namespace BrariVan.Common.Times {
    class LocalTimeTypeConverter : BaseTimeTypeConverter<LocalTime> {
        protected override DateTime MakeDateTime(LocalTime value) {
            // Converts to UTC first, then back to the local wall clock, so the DateTime result
            // matches how FromDateTime reads it.
            return value.ToUtc().ToDateTime().ToLocalTime();
        }

        protected override string MakeString(LocalTime value) {
            return value.ToString();
        }

        protected override LocalTime FromDateTime(DateTime value) {
            // The incoming DateTime is read as local time whatever its Kind.
            return LocalTime.AssumeLocal(value);
        }

        protected override LocalTime Parse(string value) {
            return LocalTime.Parse(value);
        }
    }
}
