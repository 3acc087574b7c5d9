using System;
using System.IO;
using Common.Logging;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Serialization.Implementation.Binary;
using BrariVan.Synapse.Serialization.Implementation.Json;

namespace BrariVan.Synapse.Serialization
{
	/// <summary>
	/// This factory is used to instantiate a field reader/writer.
	/// </summary>
	public static class FieldSerializationFactory
	{
		/// <summary>
		/// Creates a new <see cref="IFieldReader"/> instance.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="source">Source stream.</param>
		/// <returns>A new field reader.</returns>
		public static IFieldReader GetReader(SerializationInfo info, Stream source)
		{
			return GetReader(info, source, null);
		}

		/// <summary>
		/// Creates a new <see cref="IFieldReader"/> instance.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="source">Source stream.</param>
		/// <param name="dictionary"> Optional instance to cache required data (to do not need to request data from remote service) </param>
		/// <returns>A new field reader.</returns>
		public static IFieldReader GetReader(SerializationInfo info, Stream source, IMetadataDictionary dictionary)
		{
			// Binary has only one format, so an exact match on type and version is checked before
			// the JSON branch; any other binary version falls through to the exception.
			if (info.Equals(SerializationInfo.GenericBinary))
			{
				return new BinaryFieldReader(source);
			}
			// Each JSON version fixes a set of four strategies; the reader built here and the
			// writer in GetWriter must use the same set for a version, or the reader cannot parse
			// what the writer wrote.
			if (info.Type == SerializationType.Json)
			{
				if (info.Equals(SerializationInfo.GenericJson))
				{
					return new JsonFieldReader(source, dictionary, CreateIntEnumStrategy(), CreateNopNameStrategy(), CreateNumericLongStrategy(), CreateDateTimeTicksStrategy());
				}
				if (info.Equals(SerializationInfo.VerboseJson))
				{
					return new JsonFieldReader(source, dictionary, CreateVerboseEnumStrategy(), CreateNopNameStrategy(), CreateNumericLongStrategy(), CreateDateTimeTicksStrategy());
				}
				if (info.Equals(SerializationInfo.CefJson))
				{
					// The CEF style writes enumeration names, lower-cased first letters of field
					// names, longs as strings and dates as a nested object, so it shares no
					// strategy with the generic JSON style.
					return new JsonFieldReader(source, dictionary, CreateVerboseEnumStrategy(), CreateLowerNameStrategy(), CreateLiteralLongStrategy(), CreateDateTimeRawStrategy());
				}
			}
			// Reached for an unknown version and for any type other than JSON or binary; the error
			// is logged before it is thrown to the caller.
			throw GetNotSupportedException(info);
		}

		/// <summary>
		/// Creates a new <see cref="IFieldWriter"/> instance.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="source">Target stream.</param>
		/// <returns>A new field Writer.</returns>
		public static IFieldWriter GetWriter(SerializationInfo info, Stream source)
		{
			return GetWriter(info, source, null);
		}

		/// <summary>
		/// Creates a new <see cref="IFieldWriter"/> instance.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="source">Target stream.</param>
		/// <param name="dictionary"> Optional instance to cache required data (to do not need to request data from remote service) </param>
		/// <returns>A new field Writer.</returns>
		public static IFieldWriter GetWriter(SerializationInfo info, Stream source, IMetadataDictionary dictionary)
		{
			if (info.Equals(SerializationInfo.GenericBinary))
			{
				return new BinaryFieldWriter(source);
			}
			// The strategy sets below must stay the same as those in GetReader for each version,
			// or written messages will not read back.
			if (info.Type == SerializationType.Json)
			{
				if (info.Equals(SerializationInfo.GenericJson))
				{
					return new JsonFieldWriter(source, dictionary, CreateIntEnumStrategy(), CreateNopNameStrategy(), CreateNumericLongStrategy(), CreateDateTimeTicksStrategy());
				}
				if (info.Equals(SerializationInfo.VerboseJson))
				{
					return new JsonFieldWriter(source, dictionary, CreateVerboseEnumStrategy(), CreateNopNameStrategy(), CreateNumericLongStrategy(), CreateDateTimeTicksStrategy());
				}
				if (info.Equals(SerializationInfo.CefJson))
				{
					return new JsonFieldWriter(source, dictionary, CreateVerboseEnumStrategy(), CreateLowerNameStrategy(), CreateLiteralLongStrategy(), CreateDateTimeRawStrategy());
				}
			}
			throw GetNotSupportedException(info);
		}

		/// <summary>
		/// The exception is returned rather than thrown, so that callers can write "throw" and the
		/// compiler sees that every path ends.
		/// </summary>
		private static Exception GetNotSupportedException(SerializationInfo info)
		{
			string message = $"Serialization {info} is not supported.";
			LogManager.GetLogger(typeof(FieldSerializationFactory)).Error(message);
			return new NotSupportedException(message);
		}

		/// <summary>
		/// Creates a new instance of verbose enum serialization strategy.
		/// </summary>
		/// <returns> A serialization strategy. </returns>
		private static IEnumValueStrategy CreateVerboseEnumStrategy()
		{
			return new VerboseEnumStrategy();
		}

		/// <summary>
		/// Creates a new instance of int enum serialization strategy.
		/// </summary>
		/// <returns> A serialization strategy. </returns>
		private static IEnumValueStrategy CreateIntEnumStrategy()
		{
			return new IntEnumStrategy();
		}

		/// <summary>
		/// Creates a new instance of nop field name converter.
		/// </summary>
		/// <returns> A field name converter. </returns>
		private static IFieldNameStrategy CreateNopNameStrategy()
		{
			return new NopFieldNameStrategy();
		}

		/// <summary>
		/// Creates a new instance of lowercase field name converter.
		/// </summary>
		/// <returns> A field name converter. </returns>
		private static IFieldNameStrategy CreateLowerNameStrategy()
		{
			return new LowerNameFieldStrategy();
		}
		
		private static ILongValueStrategy CreateNumericLongStrategy()
		{
			return new LongAsNumberStrategy();
		}

		private static ILongValueStrategy CreateLiteralLongStrategy()
		{
			return new LongAsStringStrategy();
		}

		private static IDateTimeValueStrategy CreateDateTimeTicksStrategy()
		{
			return new DateTimeTicksStrategy();
		}

		private static IDateTimeValueStrategy CreateDateTimeRawStrategy()
		{
			return new DateTimeRawStrategy();
		}
	}
}
