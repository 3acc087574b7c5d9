/*
 * Setter for date-time fields with an optional exact format.
 */
using System;
using System.Globalization;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class DateTimeSetter : BasePrimitiveSetter<DateTime>, IDateTimeSetter
    {
        private readonly string _format;

        public DateTimeSetter(string fieldName, ISetterSource<DateTime> source, IConverter converter, string format) : base(fieldName, source, converter)
        {
            _format = format;
        }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override DateTime Cast(string value)
        {
            // Both paths treat a value without zone information as UTC and return a UTC DateTime,
            // converting any offset in the value to UTC. With no format, any invariant-culture
            // date string is accepted; otherwise the value must match the format exactly. Parse
            // errors surface as FormatException rather than OpusException.
            if (string.IsNullOrEmpty(_format))
            {
                return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }

            return DateTime.ParseExact(value, _format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }
}
