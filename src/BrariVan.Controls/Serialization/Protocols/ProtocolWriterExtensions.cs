using System;

using BrariVan.Common;

namespace BrariVan.Controls.Serialization.Protocols
{
	/// <summary>
	/// Provides a set of extension methods for <see cref="IProtocolWriter"/>.
	/// </summary>
	public static class ProtocolWriterExtensions
	{
		/// <summary>
		/// Extension method for <see cref="IProtocolWriter"/> which
		/// writes a simple value field.
		/// </summary>
		/// <param name="writer">Writer instance.</param>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="value">Value of the field.</param>
		public static void WriteValueType<TValue>(
			this IProtocolWriter writer,
			string fieldName,
			TValue value) where TValue : struct
		{
			// Throws InvalidCastException for types with no converter that are not enums.
			string stringValue = TypeConversion.ConvertToString(value);
			writer.WriteStringField(fieldName, stringValue);
		}

		/// <summary>
		/// Writes an enumeration value to a field.
		/// </summary>
		/// <typeparam name="TEnum">Type of the enumeration.</typeparam>
		/// <param name="writer">Writer instance.</param>
		/// <param name="fieldName">Name of the field to write.</param>
		/// <param name="enumValue">Value of the enumeration.</param>
		public static void WriteEnumValue<TEnum>(
			this IProtocolWriter writer,
			string fieldName,
			TEnum? enumValue) where TEnum : struct
		{
			// Null is written as an empty field so the field is always present and a required read
			// still finds it.
			if (enumValue.HasValue)
			{
				// Writes the enum name, or the number if the value has no named member; flags
				// combine as "A, B".
				string enumAsString = string.Format("{0}", enumValue.Value);
				writer.WriteStringField(fieldName, enumAsString);
			}
			else
			{
				writer.WriteStringField(fieldName, string.Empty);
			}
		}
	}
}
