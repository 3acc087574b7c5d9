/*
 * Base class for TypeConverters of time structs. It accepts string and DateTime in both directions
 * and leaves the actual conversion to four abstract hooks that each subclass supplies. ConvertFrom
 * dispatches on the runtime type of the value: it parses strings, converts DateTime values and
 * maps null to default(T). ConvertTo handles only values of T requested as string or DateTime,
 * returns null for a null value, and passes every other case to the TypeConverter base class.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace BrariVan.Common.Times {
    internal abstract class BaseTimeTypeConverter<T> : TypeConverter {
        protected abstract DateTime MakeDateTime(T value);
        protected abstract string MakeString(T value);
        protected abstract T FromDateTime(DateTime value);
        protected abstract T Parse(string value);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string)) {
                return true;
            }
            if (sourceType == typeof(DateTime)) {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof(string)) {
                return true;
            }
            if (destinationType == typeof(DateTime)) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            if (value is string) {
                // The culture argument is not used here; the result depends only on the subclass's
                // Parse.
                return Parse((string) value);
            }
            if (value is DateTime) {
                return FromDateTime((DateTime) value);
            }
            if (value == null) {
                // A null value becomes default(T) rather than an exception.
                return default(T);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (value is T && destinationType == typeof(string)) {
                return MakeString((T) value);
            }

            if (value is T && destinationType == typeof(DateTime)) {
                return MakeDateTime((T) value);
            }

            // Reached with null only after the is-T checks above, which are false for null; the
            // result is null whatever the destination type is.
            if (value == null) {
                return null;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
