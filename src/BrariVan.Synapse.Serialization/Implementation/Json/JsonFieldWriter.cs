using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using Common.Logging;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	internal sealed class JsonFieldWriter : IFieldWriter
	{
		/// <summary>
		/// This inner interface represents a writer.
		/// </summary>
		private interface IWriter
		{
			/// <summary>
			/// Writes a field value.
			/// </summary>
			/// <param name="field">Field type.</param>
			/// <param name="value">Field value.</param>
			void Write(IField field, object value);
		}

		/// <summary>
		/// This inner class implements a field writer.
		/// </summary>
		private class FieldWriter : IWriter
		{
			private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();
			private readonly IFieldNameStrategy _nameStrategy;

			public Dictionary<string, object> Dictionary => _fields;

			public FieldWriter(IFieldNameStrategy nameStrategy)
			{
				_nameStrategy = nameStrategy;
			}

			public void Write(IField field, object value)
			{
				string name = _nameStrategy.GetName(field);
				Logger.TraceFormat("Write a field '{0}' with name '{1}' value '{2}'", field, name, value);
				// Dictionary.Add throws when the same field name is written twice in one message,
				// and also when two names differ only in the case that the name strategy changes.
				_fields.Add(name, value);
			}
		}

		/// <summary>
		/// This inner class implements a collection writer.
		/// </summary>
		private class CollectionWriter : IWriter
		{
			public List<object> Elements => _elements;

			public void Write(IField field, object value)
			{
				Logger.TraceFormat("Write a field '{0}' with value '{1}'", field, value);
				_elements.Add(value);
			}

			private readonly List<object> _elements = new List<object>();
		}

		private static readonly ILog Logger = LogManager.GetLogger(typeof(JsonFieldWriter));

		private readonly Stream _stream;
		private readonly IFieldNameStrategy _nameStrategy;
		private readonly IMetadataDictionary _dictionary;
		private readonly IEnumValueStrategy _enumValueStrategy;
		private readonly ILongValueStrategy _longStrategy;
		private readonly IDateTimeValueStrategy _dateTimeStrategy;
		private readonly Lazy<Stack<IWriter>> _stack = new Lazy<Stack<IWriter>>();

		private IWriter _fields;

		/// <summary>
		/// Creates a new writer bound to a given output stream.
		/// </summary>
		/// <param name="stream">Output stream</param>
		/// <param name="dictionary">Metadata dictionary cache.</param>
		/// <param name="enumValueStrategy">Enumeration value serialization strategy.</param>
		/// <param name="nameStrategy">Field name strategy.</param>
		/// <param name="longStrategy">Long value serialization strategy.</param>
		/// <param name="dateTimeStrategy">DateTime value serialization strategy.</param>
		public JsonFieldWriter(
			Stream stream,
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
			_stream = stream;
			_fields = new FieldWriter(nameStrategy);
		}

		public void Flush()
		{
			Logger.TraceFormat("Flush Json data");
			// Valid only at the top level; while a collection block is open the current writer is
			// a CollectionWriter and this cast throws.
			var w = (FieldWriter)_fields;

			JavaScriptSerializer jss = new JavaScriptSerializer();
			String json = jss.Serialize(w.Dictionary);
			Logger.DebugFormat("Flush result '{0}'", json);
			var data = System.Text.Encoding.UTF8.GetBytes(json);

			_stream.Write(data, 0, data.Length);
			// Cleared after writing, so a second Flush writes only the fields added since the
			// first one.
			w.Dictionary.Clear();
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public IDisposable Write(IMessageField field)
		{
			IWriter writer = new FieldWriter(_nameStrategy);
			IMessageField fieldCopy = field;

			Logger.TraceFormat("Begin write a field '{0}'", fieldCopy);
			Push(writer);

			// The enclosing writer is restored before the nested dictionary is added to it, so the
			// message lands in its parent and not in itself.
			return new Block(() =>
			{
				Pop();
				_fields.Write(field, ((FieldWriter)writer).Dictionary);
				Logger.TraceFormat("End write a field '{0}'", field);
			});
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public IDisposable Write(ICollectionField field, int count)
		{
			var writer = new CollectionWriter();
			ICollectionField fieldCopy = field;
			Logger.TraceFormat("Being write a collection field '{0}' with item count '{1}'", fieldCopy, count);
			Push(writer);

			// The count is only logged; the collection written holds as many elements as were
			// written inside the block.
			return new Block(() =>
			{
				Pop();
				_fields.Write(field, writer.Elements);
				Logger.TraceFormat("End write a field '{0}'", field);
			});
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IBooleanField field, bool value)
		{
			WriteField(field, value);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IDoubleField field, double value)
		{
			WriteField(field, value);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IDateTimeField field, DateTime value)
		{
			// Values are turned to universal time before serialization, matching readers that
			// treat stored ticks as UTC.
			object v = _dateTimeStrategy.Serialize(value.ToUniversalTime());
			WriteField(field, v);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IStringField field, string value)
		{
			WriteField(field, value);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IByteField field, byte value)
		{
			WriteField(field, value);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IEnumField field, int value)
		{
			string stringValue = _enumValueStrategy.GetStringValue(field, _dictionary, value);
			WriteField(field, stringValue);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(IIntegerField field, int value)
		{
			WriteField(field, value);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public void Write(ILongField field, long value)
		{
			WriteField(field, _longStrategy.Serialize(value));
		}

		public void Write(IBlobField field, byte[] value)
		{
			var encoded = Convert.ToBase64String(value);
			// Goes straight to the current writer and does not pass through WriteField, so no
			// trace is logged for blob fields.
			_fields.Write(field, encoded);
		}

		private void WriteField<T>(IField field, T value)
		{
			Logger.TraceFormat("Write a field '{0}' with value '{1}'", field, value);
			_fields.Write(field, value);
		}

		private void Push(IWriter writer)
		{
			Logger.TraceFormat("Push writer");
			_stack.Value.Push(_fields);
			_fields = writer;
		}

		private void Pop()
		{
			Logger.TraceFormat("Pop writer");
			_fields = _stack.Value.Pop();
		}
	}
}
