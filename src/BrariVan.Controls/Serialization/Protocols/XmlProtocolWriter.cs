using System;
using System.Xml;
using System.IO;

using BrariVan.Common;

namespace BrariVan.Controls.Serialization.Protocols
{
	/// <summary>
	/// Serializes a sequence of values into a string.
	/// </summary>
	internal class XmlProtocolWriter : IProtocolWriter, IDisposable
	{
		private readonly XmlWriter _writer;

		/// <summary>
		/// Creates a new instance of the <see cref="XmlProtocolWriter"/> class.
		/// </summary>
		/// <param name="textWriter">Text output stream.</param>
		public XmlProtocolWriter(TextWriter textWriter)
		{
			Guard.ArgumentIsNotNull(textWriter, nameof(textWriter));

			// Without the declaration the output can be nested as a string inside another layout.
			var settings = new XmlWriterSettings {OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment};
			_writer = XmlWriter.Create(textWriter, settings);
		}

		/// <summary>
		/// Serializes a layout into a string.
		/// </summary>
		/// <param name="layout">Layout to be serialized.</param>
		/// <returns>Serialized String</returns>
		public static string WriteToString(ISerializableLayout layout)
		{
			Guard.ArgumentIsNotNull(layout, nameof(layout));

			using (var stringWriter = new StringWriter())
			{
				// The writer must be closed before ToString so buffered output is flushed.
				using (var writer = new XmlProtocolWriter(stringWriter))
				{
					layout.Write(writer);
				}
				return stringWriter.ToString();
			}
		}

		/// <summary>
		/// Writes begin of the struct including writing its element name.
		/// </summary>
		/// <param name="structName">Name of the structure.</param>
		/// <returns>Disposable that represents a struct range.</returns>
		public IDisposable WriteBeginStruct(string structName)
		{
			Guard.ArgumentIsNotEmpty(structName, nameof(structName));

			string encodedStructName = XmlConvert.EncodeName(structName);
			_writer.WriteStartElement(encodedStructName);
			
			// Disposing the result writes the end tag; structs must be closed in reverse order of
			// opening.
			return System.Reactive.Disposables.Disposable.Create(WriteEndStruct);
		}

		/// <summary>
		/// Writes a field name and value.
		/// </summary>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="value">Contents of the field.</param>
		public void WriteStringField(string fieldName, string value)
		{
			Guard.ArgumentIsNotEmpty(fieldName, nameof(fieldName));

			// Names are encoded so any text is a valid attribute name; the reader decodes the same
			// way.
			string encodedFieldName = XmlConvert.EncodeName(fieldName);
			// Null is written as an empty attribute, so it reads back as an empty string.
			_writer.WriteAttributeString(encodedFieldName, value ?? string.Empty);
		}

		public void Dispose()
		{
			_writer.Close();
		}

		private void WriteEndStruct()
		{
			_writer.WriteEndElement();
		}
	}
}
