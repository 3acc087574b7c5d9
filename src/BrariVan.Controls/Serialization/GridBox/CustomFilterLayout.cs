using System;

using BrariVan.Controls.Serialization;
using BrariVan.Controls.Serialization.Protocols;
using BrariVan.Common;

namespace BrariVan.Controls.Serialization.GridBox
{
	/// <summary>
	/// Layout for a custom filter.
	/// </summary>
	internal sealed class CustomFilterLayout : ICustomFilterLayout
	{
		private const string SectionKey = @"CustomFilterSection";
		private const string VersionKey = @"CustomFilterVersion";
		private const string ValueKey = @"CustomFilterValue";

		#region Implementation of ISerializableLayout

		/// <summary>
		/// Version of the layout.
		/// </summary>
		public int LayoutVersion { get; set; }

		/// <summary>
		/// Value of the custom filter.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Resets the layout to having no configuration.
		/// </summary>
		public void Reset()
		{
			LayoutVersion = 1;
			Value = null;
		}

		/// <summary>
		/// Writes the layout.
		/// </summary>
		/// <param name="writer">Protocol Writer which receives the filter configuration.</param>
		public void Write(IProtocolWriter writer)
		{
			Guard.ArgumentIsNotNull(writer, nameof(writer));

			// Value is written before the version, and Read takes them in the same order.
			using (writer.WriteBeginStruct(SectionKey))
			{
				// A null Value is written as an empty attribute and reads back as an empty string.
				writer.WriteStringField(ValueKey, Value);
				writer.WriteValueType(VersionKey, LayoutVersion);
			}
		}

		/// <summary>
		/// Reads the layout.
		/// </summary>
		/// <param name="reader">Protocol Reader which holds the filter configuration.</param>
		public void Read(IProtocolReader reader)
		{
			Guard.ArgumentIsNotNull(reader, nameof(reader));

			using (reader.ReadBeginStructOrThrow(SectionKey))
			{
				Value = reader.ReadStringOrThrow(ValueKey);
				LayoutVersion = reader.ReadValueOrThrow<int>(VersionKey);
			}
		}

		#endregion
	}
}
