using System;

using BrariVan.Common;

namespace BrariVan.Controls.Serialization.Protocols
{
	/// <summary>
	/// Provides a set of extension methods for <see cref="IProtocolReader"/>.
	/// </summary>
	public static class ProtocolReaderExtensions
	{
		private const string FailedToReadFieldFmt1 = @"Failed to read required field {0}.";
		private const string FailedToBeginStructFmt2 = @"Failed to read begin struct {0} (was {1}).";

		/// <summary>
		/// An extension method for <see cref="IProtocolReader"/> which
		/// reads a struct which is expected and throws an
		/// exception elsewise.
		/// </summary>
		/// <param name="reader">The reader instance.</param>
		/// <param name="expectedName">The name of the struct which is expected.</param>
		/// <returns>Disposable that represents a struct range.</returns>
		public static IDisposable ReadBeginStructOrThrow(this IProtocolReader reader, string expectedName)
		{
			// Checks only the expected name, not the reader.
			Guard.ArgumentIsNotEmpty(expectedName, nameof(expectedName));

			string actualName;
			// The returned disposable must be disposed to leave the struct, even though a name
			// mismatch throws before the caller can get it.
			IDisposable disposable = reader.ReadBeginStruct(out actualName);
			// An ordinal comparison; a missing start element yields an empty name and so fails
			// here.
			if (actualName != expectedName)
			{
				string exceptionText = string.Format(FailedToBeginStructFmt2, expectedName, actualName);
				throw new LayoutSerializationException(exceptionText);
			}

			return disposable;
		}

		/// <summary>
		/// Reads a value type which may be NULL, which are properties
		/// represented by the Nullable concept.
		/// </summary>
		/// <typeparam name="TValue">Type of the field value.</typeparam>
		/// <param name="reader">Reader instance.</param>
		/// <param name="fieldName">Name of the field which contains the type value.</param>
		/// <returns>Read value of the specified field.</returns>
		public static TValue? ReadNullableValueOrThrow<TValue>(
			this IProtocolReader reader,
			string fieldName) where TValue : struct
		{
			Guard.ArgumentIsNotEmpty(fieldName, nameof(fieldName));

			// An empty attribute stands for null, matching what WriteEnumValue writes for a value
			// without one.
			string stringValue = reader.ReadStringOrThrow(fieldName);
			if (string.IsNullOrEmpty(stringValue))
				return null;

			return (TValue) TypeConversion.ConvertFromString<TValue>(stringValue);
		}

		/// <summary>
		/// Reads a value of a specific field.
		/// </summary>
		/// <typeparam name="TValue">Type of the field value.</typeparam>
		/// <param name="reader">Reader instance.</param>
		/// <param name="fieldName">Name of the field which contains the type value.</param>
		/// <returns>Read value of the specified field.</returns>
		public static TValue ReadValueOrThrow<TValue>(
			this IProtocolReader reader,
			string fieldName) where TValue : struct
		{
			Guard.ArgumentIsNotEmpty(fieldName, nameof(fieldName));

			string valueAsString;
			// A missing field throws, but a present empty field reaches the converter, whose guard
			// then rejects it.
			if (!reader.TryReadStringField(fieldName, out valueAsString))
			{
				string exceptionText = string.Format(FailedToReadFieldFmt1, fieldName);
				throw new LayoutSerializationException(exceptionText);
			}

			return (TValue) TypeConversion.ConvertFromString<TValue>(valueAsString);
		}

		/// <summary>
		/// Reads a string value of a specific field.
		/// </summary>
		/// <param name="reader">Reader instance.</param>
		/// <param name="fieldName">Name of the field which contains the type value.</param>
		/// <returns>Read value of the specified field.</returns>
		public static string ReadStringOrThrow(this IProtocolReader reader, string fieldName)
		{
			// Returns an empty string, not null, when the attribute exists but is empty.
			Guard.ArgumentIsNotEmpty(fieldName, nameof(fieldName));

			string value;
			if (!reader.TryReadStringField(fieldName, out value))
			{
				string exceptionText = string.Format(FailedToReadFieldFmt1, fieldName);
				throw new LayoutSerializationException(exceptionText);
			}

			return value;
		}
	}
}
