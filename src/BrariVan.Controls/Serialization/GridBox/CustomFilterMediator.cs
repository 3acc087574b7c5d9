/*
 * Stores the whole layout of a control that serializes itself as one string inside an
 * ICustomFilterLayout, and rebuilds the control from that string. GetLayout runs the control's own
 * Write through a writer from the injected factory into a buffer, wrapped in an outer struct.
 * SetLayout feeds the string through a reader from the other factory, which must first find that
 * same outer struct, so both factories need to produce a matching format.
 */
using System.IO;
using System.Text;
using System.Windows;

using BrariVan.Controls.Serialization;
using BrariVan.Controls.Serialization.Protocols;
using BrariVan.Common;

namespace BrariVan.Controls.Serialization.GridBox
{
	/// <summary>
	/// Layout mediator which gets/sets custom filter configuration.
	/// </summary>
	internal sealed class CustomFilterMediator : IControlLayoutMediator
	{
		private const string SectionKey = @"CustomFilterMediatorSection";
		private readonly IFactory<TextWriter, IProtocolWriter> _writerFactory;
		private readonly IFactory<TextReader, IProtocolReader> _readerFactory;

		/// <summary>
		/// Creates a new instance of the <see cref="CustomFilterMediator"/> class.
		/// </summary>
		/// <param name="writerFactory">Writer factory.</param>
		/// <param name="readerFactory">Reader factory.</param>
		public CustomFilterMediator(IFactory<TextWriter, IProtocolWriter> writerFactory,
											IFactory<TextReader, IProtocolReader> readerFactory)
		{
			Guard.ArgumentIsNotNull(writerFactory, nameof(writerFactory));
			Guard.ArgumentIsNotNull(readerFactory, nameof(readerFactory));

			_writerFactory = writerFactory;
			_readerFactory = readerFactory;
		}

		public void GetLayout(DependencyObject instance, ISerializableLayout layout)
		{
			Guard.ArgumentIsNotNull(instance, nameof(instance));
			Guard.ArgumentSatisfies(layout is ICustomFilterLayout, nameof(layout));

			var filterLayout = (ICustomFilterLayout) layout;
			// Controls that do not implement ISerializableLayout are skipped, and the layout's
			// Value stays unchanged.
			var serializable = instance as ISerializableLayout;
			if (serializable != null)
			{
				filterLayout.Value = ReadLayout(serializable);
			}
		}

		public void SetLayout(ISerializableLayout layout, DependencyObject instance)
		{
			Guard.ArgumentIsNotNull(instance, nameof(instance));
			Guard.ArgumentSatisfies(layout is ICustomFilterLayout, nameof(layout));

			var filterLayout = (ICustomFilterLayout) layout;
			var serializable = instance as ISerializableLayout;
			// A null or empty Value means nothing was saved, so the control is left untouched
			// rather than a reader failing on missing text.
			if (serializable != null && !string.IsNullOrEmpty(filterLayout.Value))
			{
				WriteLayout(serializable, filterLayout.Value);
			}
		}

		private string ReadLayout(ISerializableLayout sourceLayout)
		{
			var builder = new StringBuilder();
			using (TextWriter textWriter = new StringWriter(builder))
			using (IProtocolWriter writer = _writerFactory.Create(textWriter))
			using (writer.WriteBeginStruct(SectionKey))
			{
				sourceLayout.Write(writer);
			}

			// The buffer is read only after the usings end, once the outer struct is closed and
			// the writer disposed, so the text is complete.
			return builder.ToString();
		}

		private void WriteLayout(ISerializableLayout targetLayout, string value)
		{
			using (TextReader textReader = new StringReader(value))
			using (IProtocolReader reader = _readerFactory.Create(textReader))
			using (reader.ReadBeginStructOrThrow(SectionKey))
			{
				targetLayout.Read(reader);
			}
		}
	}
}
