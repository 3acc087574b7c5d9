/*
 * Converts scalar values to and from the text stored in layout fields, using lookup tables keyed
 * by the exact runtime or generic type. Most entries go through XmlConvert, so numbers, booleans
 * and times use culture-independent XML formats. Enums that are not in the tables fall back to
 * their member names. Unsupported types raise InvalidCastException, and bad enum text passed to
 * ConvertToNullableEnum raises LayoutSerializationException.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using BrariVan.Common;

namespace BrariVan.Controls.Serialization.Protocols
{
	internal static class TypeConversion
	{
		private const string TypeNotSupportedFmt1 = @"Type {0} is not supported.";
		private const string FailedToParseValueFmt2 = @"Failed to parse value {0} of type {1}.";

		/// <summary>
		/// Both tables are filled once in the static constructor and are only read after that.
		/// </summary>
		private static readonly Dictionary<Type, Func<string, object>> FromStringConverters;
		private static readonly Dictionary<Type, Func<object, string>> ToStringConverters;

		static TypeConversion()
		{
			// DateTime text is read in UTC mode, matching the writer table, so a written value
			// parses back as a UTC time.
			FromStringConverters = new Dictionary<Type, Func<string, object>>
			{
				{typeof (string), param => param},
				{typeof(DateTime), param => XmlConvert.ToDateTime(param, XmlDateTimeSerializationMode.Utc)},
				{typeof(TimeSpan), param => XmlConvert.ToTimeSpan(param)},
				{typeof(bool), param => XmlConvert.ToBoolean(param)},
				{typeof(byte), param => XmlConvert.ToByte(param)},
				{typeof(char), param => XmlConvert.ToChar(param)},
				{typeof(decimal), param => XmlConvert.ToDecimal(param)},
				{typeof(double), param => XmlConvert.ToDouble(param)},
				{typeof(float), param => XmlConvert.ToSingle(param)},
				{typeof(short), param => XmlConvert.ToInt16(param)},
				{typeof(int), param => XmlConvert.ToInt32(param)},
				{typeof(long), param => XmlConvert.ToInt64(param)},
				{typeof(ushort), param => XmlConvert.ToUInt16(param)},
				{typeof(uint), param => XmlConvert.ToUInt32(param)},
				{typeof(ulong), param => XmlConvert.ToUInt64(param)},
				{typeof(UtcTime), param => UtcTime.Parse(param) }
			};

			ToStringConverters = new Dictionary<Type, Func<object, string>>
			{
				{typeof (string), value => (string) value},
				{typeof (DateTime), value => XmlConvert.ToString((DateTime) value, XmlDateTimeSerializationMode.Utc)},
				{typeof (TimeSpan), value => XmlConvert.ToString((TimeSpan) value)},
				{typeof (bool), value => XmlConvert.ToString((bool) value)},
				{typeof (byte), value => XmlConvert.ToString((byte) value)},
				{typeof (char), value => XmlConvert.ToString((char) value)},
				{typeof (decimal), value => XmlConvert.ToString((decimal) value)},
				{typeof (double), value => XmlConvert.ToString((double) value)},
				{typeof (float), value => XmlConvert.ToString((float) value)},
				{typeof (short), value => XmlConvert.ToString((short) value)},
				{typeof (int), value => XmlConvert.ToString((int) value)},
				{typeof (long), value => XmlConvert.ToString((long) value)},
				{typeof (ushort), value => XmlConvert.ToString((ushort) value)},
				{typeof (uint), value => XmlConvert.ToString((uint) value)},
				{typeof (ulong), value => XmlConvert.ToString((ulong) value)},
				{typeof (UtcTime), value => ((UtcTime) value).ToString() }
			};
		}

		public static string ConvertToString(object value)
		{
			Guard.ArgumentIsNotNull(value, nameof(value));

			Func<object, string> function;
			// The lookup uses the exact runtime type: a boxed int 5 finds the int entry and yields
			// "5", while a type that is not in the table succeeds only if it is an enum.
			Type valueType = value.GetType();
			if (ToStringConverters.TryGetValue(valueType, out function))
			{
				return function(value);
			}

			if (valueType.IsEnum)
			{
				// Enums are written by member name, which is a form that Enum.TryParse in
				// ConvertFromString reads back.
				return Enum.GetName(valueType, value);
			}

			string typeName = valueType.FullName;
			throw new InvalidCastException(string.Format(TypeNotSupportedFmt1, typeName));
		}

		public static object ConvertFromString<TValue>(string value) where TValue : struct
		{
			// Empty text is rejected by the guard before any table lookup.
			Guard.ArgumentIsNotEmpty(value, nameof(value));

			Func<string, object> function;
			if (FromStringConverters.TryGetValue(typeof(TValue), out function))
			{
				return function(value);
			}

			if (typeof(TValue).IsEnum)
			{
				TValue enumValue;
				// Enum.TryParse accepts a member name or a numeric string; text that matches
				// neither falls through to the same not-supported exception as an unknown type.
				if (Enum.TryParse(value, out enumValue))
				{
					return enumValue;
				}
			}

			string typeName = typeof(TValue).FullName;
			throw new InvalidCastException(string.Format(TypeNotSupportedFmt1, typeName));
		}

		public static TEnum? ConvertToNullableEnum<TEnum>(string enumAsString) where TEnum : struct
		{
			// Null or empty text maps to null; any other text must parse as TEnum, or a
			// LayoutSerializationException is thrown.
			if (!string.IsNullOrEmpty(enumAsString))
			{
				TEnum result;
				if (!Enum.TryParse(enumAsString, out result))
				{
					string typeName = typeof(TEnum).Name;
					string exceptionText = string.Format(FailedToParseValueFmt2, enumAsString, typeName);
					throw new LayoutSerializationException(exceptionText);
				}

				return result;
			}

			return null;
		}
	}
}
