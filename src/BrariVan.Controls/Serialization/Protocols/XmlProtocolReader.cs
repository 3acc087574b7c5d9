/*
 * Reads the XML form of a layout, in which each struct is an element and each field is an
 * attribute, walking forward through an XmlReader. ReadBeginStruct and the disposable it returns
 * must be used as nested usings, because closing a struct skips its subtree and sets a flag that
 * the next ReadBeginStruct relies on.
 */
using System;
using System.Xml;
using System.IO;

using BrariVan.Common;

namespace BrariVan.Controls.Serialization.Protocols
{
	/// <summary>
	/// Reads a layout configuration in the XML layout format.
	/// </summary>
	internal class XmlProtocolReader : IProtocolReader, IDisposable
	{
		private readonly XmlReader _reader;
		private bool _lastElementSkipped;

		/// <summary>
		/// Creates a new instance of the <see cref="XmlProtocolReader"/> class.
		/// </summary>
		/// <param name="textReader">The Xml input data stream.</param>
		public XmlProtocolReader(TextReader textReader)
		{
			Guard.ArgumentIsNotNull(textReader, nameof(textReader));

			var settings = new XmlReaderSettings {ConformanceLevel = ConformanceLevel.Fragment};
			_reader = XmlReader.Create(textReader, settings);
		}

		public static void ReadFromString(string xml, ISerializableLayout target)
		{
			Guard.ArgumentIsNotEmpty(xml, nameof(xml));
			Guard.ArgumentIsNotNull(target, nameof(target));

			using (var stringReader = new StringReader(xml))
			using (var reader = new XmlProtocolReader(stringReader))
			{
				target.Read(reader);
			}
		}

		/// <summary>
		/// Reading begin struct.
		/// Reader element attribute.
		/// </summary>
		public IDisposable ReadBeginStruct(out string structName)
		{
			structName = string.Empty;
			if (!_lastElementSkipped)
			{
				// After a Skip the reader already sits on the node that follows the closed
				// element, and reading again could step past a sibling struct; so this loop runs
				// only when no skip came before.
				while (_reader.Read() && !_reader.IsStartElement())
				{
				}
			}

			if (_reader.IsStartElement())
			{
				structName = XmlConvert.DecodeName(_reader.Name);
			}
			_lastElementSkipped = false;

			return System.Reactive.Disposables.Disposable.Create(ReadEndStruct);
		}

		public bool TryReadStringField(string fieldName, out string value)
		{
			Guard.ArgumentIsNotEmpty(fieldName, nameof(fieldName));

			value = null;

			// Fields are looked up by encoded name among the attributes of the element the reader
			// is on, so a field is found only on the current struct.
			if (_reader.MoveToAttribute(XmlConvert.EncodeName(fieldName)))
			{
				value = _reader.Value;
				return true;
			}

			return false;
		}

		public void Dispose()
		{
			_reader.Close();
		}

		private void ReadEndStruct()
		{
			_reader.Skip();
			_lastElementSkipped = true;
		}
	}
}
