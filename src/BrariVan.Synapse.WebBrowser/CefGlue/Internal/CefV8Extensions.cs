/*
 * Converts values between .NET and CEF V8 in both directions, and between V8 base times and
 * DateTime. ToV8Value and ToNativeValue both walk one ordered table of mappings and take the first
 * one that accepts the value. Native values are matched by their TypeCode, and V8 values by type
 * predicates. The date mapping relies on the two time helpers, which scale by ten and, before the
 * Windows file-time epoch, shift by a fixed tick offset.
 */
using System;
using System.Linq;
using Common.Logging;
using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Internal
{
    internal static class CefV8Extensions
    {
        /// <summary>
        /// Compared with the UTC form of an incoming date to choose the pre-1601 branch in
        /// FromDateTimeToBaseTime.
        /// </summary>
        private static DateTime UtcWindowsEpoch = DateTime.SpecifyKind(DateTime.Parse("1601-01-01"), DateTimeKind.Utc);
        private static readonly ILog Logger = LogManager.GetLogger(typeof(CefV8Extensions));

        public static DateTime FromBaseTimeToDateTime(long val)
        {
            // Multiplying by ten gives the count that DateTime.FromFileTime expects. Counts above
            // the cap return DateTime.MaxValue, which is not converted to local time.
            long ns = val * 10L;
            if (ns > 2650467743999999999L)
                return DateTime.MaxValue;
            // Negative counts are shifted by the tick offset and returned as local time. For val =
            // -1, ns is -10 and ticks is 504911231999999990, which is still positive. A shift that
            // reaches zero or below gives DateTime.MinValue converted to local time.
            if (ns < 0L)
            {
                long ticks = ns + 504911232000000000L;
                if (ticks <= 0L)
                    return DateTime.MinValue.ToLocalTime();
                return new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
            }

            return DateTime.FromFileTime(ns);
        }

        public static long FromDateTimeToBaseTime(DateTime dateTime)
        {
            // Converting to UTC first makes the result independent of the input's Kind.
            // ToUniversalTime treats Local and Unspecified values as local time.
            var utcDateTime = dateTime.ToUniversalTime();
            if (utcDateTime < UtcWindowsEpoch)
            {
                // Dates before 1601 are shifted by the same offset, but any non-negative tick
                // count gives fileTime ≥ 0 here. So the clamp only guards against the subtraction going
                // below zero.
                long fileTime = utcDateTime.Ticks - 504911232000000000L;
                if (fileTime < 0L)
                    fileTime = 0L;
                return fileTime / 10L;
            }

            // Integer division truncates. A file time of 25 gives 2, which FromBaseTimeToDateTime
            // turns back into 20, so the last digit is lost on a round trip.
            return utcDateTime.ToFileTimeUtc() / 10L;
        }

        public static CefV8Value ToV8Value(this object value)
        {
            var convertedValue = CefV8Value.CreateNull();

            if (value == null)
            {
                return convertedValue;
            }

            // Any stops at the first mapping that converts, so table order decides. A type that no
            // mapping lists, such as Guid or an array, throws ArgumentException.
            if (!TypeMappings.Any(x => x.TryConvert(value, out convertedValue)))
            {
                throw new ArgumentException($"Cannot convert value of type {value.GetType()} to V8 value.");
            }

            return convertedValue;
        }

        public static object ToNativeValue(this CefV8Value value, Type type = null)
        {
            // A null reference, V8 undefined and V8 null all map to null before the table is
            // consulted.
            if (value == null || value.IsUndefined || value.IsNull)
                return null;

            object convertedValue = null;

            // If no predicate holds, for example for a V8 object, only a warning is logged. Null
            // is returned because each failed TryConvert sets its out value to null.
            if (!TypeMappings.Any(x => x.TryConvert(value, type, out convertedValue)))
            {
                Logger.Warn(x => x("Unable to convert V8 value to native."));
            }

            return convertedValue;
        }

        /// <summary>
        /// For V8 values the first predicate that holds wins, in the order bool, date, double, int,
        /// string, uint. On the native side each TypeCode appears once. Int64 values outside the
        /// Int32 range make Convert.ToInt32 throw OverflowException, and UInt64 values beyond the
        /// UInt32 range do the same in Convert.ToUInt32.
        /// </summary>
        private static readonly TypeMapping[] TypeMappings = new[]
        {
            new TypeMapping(
                x => x.IsBool,
                TypeCode.Boolean, 
                x => CefV8Value.CreateBool(Convert.ToBoolean(x)), 
                x => x.GetBoolValue()),

            new TypeMapping(
                x => x.IsDate,
                TypeCode.DateTime, 
                x => CefV8Value.CreateDate(new CefBaseTime(FromDateTimeToBaseTime(Convert.ToDateTime(x)))),
                x => x.GetDateValue()),

            new TypeMapping(
                x => x.IsDouble,
                new []
                {
                    TypeCode.Double,
                    TypeCode.Single,
                    TypeCode.Decimal,
                }, 
                x => CefV8Value.CreateDouble(Convert.ToDouble(x)), 
                x => x.GetDoubleValue()),

            new TypeMapping(
                x => x.IsInt,
                new []
                {
                    TypeCode.SByte,
                    TypeCode.Int16,
                    TypeCode.Int32,
                    TypeCode.Int64,
                }, 
                x => CefV8Value.CreateInt(Convert.ToInt32(x)), 
                x => x.GetIntValue()),

            new TypeMapping(
                x => x.IsString,
                new []
                {
                    TypeCode.Char,
                    TypeCode.String,  
                }, 
                x => CefV8Value.CreateString(Convert.ToString(x)), 
                x => x.GetStringValue()),

            new TypeMapping( 
                x => x.IsUInt,
                new []
                {
                    TypeCode.Byte,
                    TypeCode.UInt16,
                    TypeCode.UInt32,
                    TypeCode.UInt64,
                }, 
                x => CefV8Value.CreateUInt(Convert.ToUInt32(x)), 
                x => x.GetUIntValue()),
        };

        /// <summary>
        /// Pairs a V8 type predicate with the native TypeCodes it serves, plus one value factory
        /// for each direction.
        /// </summary>
        private class TypeMapping
        {
            private readonly Func<CefV8Value, bool> _cefType;
            private readonly TypeCode[] _nativeTypes;
            private readonly Func<object, CefV8Value> _cefValueFactory;
            private readonly Func<CefV8Value, object> _nativeValueFactory;

            public TypeMapping(Func<CefV8Value, bool> cefType, TypeCode nativeType, Func<object, CefV8Value> cefValueFactory, Func<CefV8Value, object> nativeValueFactory)
                : this(cefType, new []{ nativeType }, cefValueFactory, nativeValueFactory)
            {
            }

            public TypeMapping(Func<CefV8Value, bool> cefType, TypeCode[] nativeTypes, Func<object, CefV8Value> cefValueFactory, Func<CefV8Value, object> nativeValueFactory)
            {
                _cefType = cefType;
                _nativeTypes = nativeTypes;
                _cefValueFactory = cefValueFactory;
                _nativeValueFactory = nativeValueFactory;
            }

            private bool CanConvert(object value)
            {
                // Type.GetTypeCode returns the underlying code for enums, so an Int32-based enum
                // goes through the int mapping. Types that report TypeCode.Object match no
                // mapping.
                var valueType = Type.GetTypeCode(value.GetType());

                return _nativeTypes.Contains(valueType);
            }

            private bool CanConvert(CefV8Value value)
            {
                return _cefType(value);
            }

            public bool TryConvert(object value, out CefV8Value convertedValue)
            {
                if (CanConvert(value))
                {
                    convertedValue = _cefValueFactory(value);
                    return true;
                }

                convertedValue = null;
                return false;
            }

            public bool TryConvert(CefV8Value value, Type targetType, out object convertedValue)
            {
                if (CanConvert(value))
                {
                    // With a targetType the native value passes through Convert.ChangeType. A V8
                    // int 5 with typeof(long) yields 5L, and an impossible conversion throws from
                    // ChangeType.
                    convertedValue = targetType != null ? Convert.ChangeType(_nativeValueFactory(value), targetType) : _nativeValueFactory(value);
                    return true;
                }

                convertedValue = null;
                return false;
            }
        }
    }
}
