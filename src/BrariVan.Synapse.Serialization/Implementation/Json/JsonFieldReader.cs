/*
 * Reads typed field values from a JSON document that the constructor loads in full from the stream
 * and parses into nested dictionaries. A current IReader answers each field request: a FieldReader
 * looks values up by the name the name strategy produces, while a CollectionReader hands out array
 * items in sequence whatever field is asked for. Reading a message or collection field pushes a
 * new current reader and returns a Block whose disposal restores the previous one, so nested reads
 * belong inside that block and blocks must be disposed in reverse order of opening. The typed Read
 * methods convert the raw parsed value, delegating enums, longs and date-times to the injected
 * strategies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using Common.Logging;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// This class is used to read fields of common data types.
	/// </summary>
	internal sealed class JsonFieldReader : IFieldReader
	{
		/// <summary>
		/// This inner interface represents basic reader interface.
		/// </summary>
		public interface IReader
		{
			/// <summary>
			/// Reads a field.
			/// </summary>
			/// <param name="field">Field type to read.</param>
			/// <returns>Deserialized field value.</returns>
			object Read(IField field);
		}

		/// <summary>
		/// This class implements a field reader.
		/// </summary>
		private class FieldReader : IReader
		{
			private readonly Dictionary<string, object> _fields;
			private readonly IFieldNameStrategy _nameStrategy;

			public FieldReader(IFieldNameStrategy nameStrategy, Dictionary<string, object> fields)
			{
				_nameStrategy = nameStrategy;
				_fields = fields;
			}

			public object Read(IField field)
			{
				object value;
				// The key comes from the name strategy, so with the lowercase strategy a field
				// named "Level" is looked up as "level"; a missing key is logged and raised as
				// FormatException rather than returning null.
				if (!_fields.TryGetValue(_nameStrategy.GetName(field), out value))
				{
					string message = $"Cannot read a field '{field}'. Value is missing in dictionary.";
					Logger.Error(message);
					throw new FormatException(message);
				}

				Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);
				return value;
			}
		}

		/// <summary>
		/// This class implements a collection reader.
		/// </summary>
		private class CollectionReader : IReader
		{
			private readonly IEnumerator _objects;

			public CollectionReader(IEnumerable<object> objects)
			{
				_objects = objects.GetEnumerator();
			}

			public object Read(IField field)
			{
				Logger.TraceFormat("Collection reader advances to the next item");
				// Each call consumes the next array element regardless of the field passed, so
				// items must be read in array order and no more than the count reported when the
				// collection was opened.
				_objects.MoveNext();
				object current = _objects.Current;
				Logger.TraceFormat("Current item '{0}'", current);
				return current;
			}
		}

		private static readonly ILog Logger = LogManager.GetLogger(typeof(JsonFieldReader));

		private readonly IFieldNameStrategy _nameStrategy;
		private readonly IMetadataDictionary _dictionary;
		private readonly IEnumValueStrategy _enumValueStrategy;
		private readonly ILongValueStrategy _longStrategy;
		private readonly IDateTimeValueStrategy _dateTimeStrategy;

		/// <summary>
		/// Created only when the first nested message or collection is entered; it holds the
		/// readers that were current before each push.
		/// </summary>
		private readonly Lazy<Stack<IReader>> _stack = new Lazy<Stack<IReader>>();

		/// <summary>
		/// Starts as the top-level FieldReader over the whole document and is swapped by Push and
		/// Pop.
		/// </summary>
		private IReader _reader;

		/// <summary>
		/// Creates a new instance bound to a given input stream.
		/// </summary>
		/// <param name="source">Input stream.</param>
		/// <param name="dictionary">Metadata dictionary cache.</param>
		/// <param name="enumValueStrategy">Enumeration value serialization strategy.</param>
		/// <param name="nameStrategy">Field name strategy.</param>
		/// <param name="longStrategy">Long value serialization strategy.</param>
		/// <param name="dateTimeStrategy">DateTime value serialization strategy.</param>
		public JsonFieldReader(
			Stream source,
			IMetadataDictionary dictionary,
			IEnumValueStrategy enumValueStrategy,
			IFieldNameStrategy nameStrategy,
			ILongValueStrategy longStrategy,
			IDateTimeValueStrategy dateTimeStrategy)
		{
			_dictionary = dictionary;
			_enumValueStrategy = enumValueStrategy;
			_nameStrategy = nameStrategy;
			_longStrategy = longStrategy;
			_dateTimeStrategy = dateTimeStrategy;
			string content = new StreamReader(source).ReadToEnd();
			JavaScriptSerializer jss = new JavaScriptSerializer();
			Dictionary<string, object> dict = (Dictionary<string, object>)jss.DeserializeObject(content);
			// When parsing yields null, an empty dictionary stands in, so later field reads fail
			// with FormatException instead of a null reference.
			if (dict == null)
			{
				dict = new Dictionary<string, object>();
			}

			_reader = new FieldReader(_nameStrategy, dict);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public IDisposable Read(ICollectionField field, out int count)
		{
			Logger.TraceFormat("Read a collection field '{0}'", field);
			object value = ReadField(field);
			// The collection value must be an object array; any other shape throws
			// InvalidCastException here.
			object[] objects = (object[])value;

			Logger.TraceFormat("Collection dictionary '{0}'", value);

			count = objects.Length;
			int countVal = count;

			Logger.TraceFormat("Items count '{0}'", countVal);

			IReader reader = new CollectionReader(objects);
			Push(reader);

			// Disposing the returned block pops back to the enclosing reader; until then every
			// read goes to the collection items.
			return new Block(Pop);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public IDisposable Read(IMessageField field)
		{
			Logger.TraceFormat("Read a message field '{0}'", field);
			object value = ReadField(field);
			Logger.TraceFormat("Message dictionary '{0}'", value);

			// The nested value must be a JSON object parsed as a dictionary; its fields are then
			// resolved with the same name strategy.
			IReader reader = new FieldReader(_nameStrategy, (Dictionary<string, object>)value);
			Push(reader);
			return new Block(Pop);
		}

		public bool Read(IBooleanField field)
		{
			return Convert.ToBoolean(ReadField(field));
		}

		public double Read(IDoubleField field)
		{
			return Convert.ToDouble(ReadField(field));
		}

		public DateTime Read(IDateTimeField field)
		{
			return _dateTimeStrategy.Deserialize(ReadField(field));
		}

		public string Read(IStringField field)
		{
			return Convert.ToString(ReadField(field));
		}

		public byte Read(IByteField field)
		{
			return Convert.ToByte(ReadField(field));
		}

		public int Read(IEnumField field)
		{
			// Numeric and string enum values both become text here, e.g. a JSON 2 becomes "2" for
			// IntEnumStrategy, while a name such as "Info" passes through for VerboseEnumStrategy.
			string value = ReadField(field).ToString();
			return _enumValueStrategy.GetValue(field, _dictionary, value);
		}

		public int Read(IIntegerField field)
		{
			return Convert.ToInt32(ReadField(field));
		}

		public long Read(ILongField field)
		{
			return _longStrategy.Deserialize(ReadField(field));
		}

		public byte[] Read(IBlobField field)
		{
			// Blobs are stored as Base64 text, e.g. "AQI=" decodes to the bytes 1 and 2.
			string source = Convert.ToString(ReadField(field));
			return Convert.FromBase64String(source);
		}

		private object ReadField(IField field)
		{
			object value = _reader.Read(field);
			Logger.TraceFormat("Read field '{0}' with value '{1}'", field, value);
			return value;
		}

		private void Push(IReader reader)
		{
			Logger.TraceFormat("Push reader");
			// The current reader is saved before being replaced, so Pop restores exactly the
			// reader that was active when the block was opened.
			_stack.Value.Push(_reader);
			_reader = reader;
		}

		private void Pop()
		{
			Logger.TraceFormat("Pop reader");
			// Popping more often than pushing throws InvalidOperationException from the empty
			// stack.
			_reader = _stack.Value.Pop();
		}
	}
}
