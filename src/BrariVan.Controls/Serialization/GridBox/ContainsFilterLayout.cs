/*
 * Stores the text of a contains filter and writes it as one struct with a version field and a
 * value field.
 */
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox
{
    /// <summary>
    /// Configuration layout for <see cref="GridBox.ContainsFilter"/>.
    /// </summary>
    internal class ContainsFilterLayout : ISerializableLayout
    {
        private const string ContainsFilterKey = "ContainsFilter";
        private const string LayoutVersionKey = "LayoutVersion";
        private const string ValueKey = "Value";
        public int LayoutVersion { get; internal set; }
        public string Value { get; internal set; }

        public void Reset()
        {
            // Value is left as it is here; GetLayout and Read both assign it after calling Reset.
            LayoutVersion = 1;
        }

        public void Write(IProtocolWriter writer)
        {
            using (writer.WriteBeginStruct(ContainsFilterKey))
            {
                writer.WriteValueType(LayoutVersionKey, LayoutVersion);
                // A null Value is written as an empty string, so after a round trip Read yields ""
                // rather than null.
                writer.WriteStringField(ValueKey, Value ?? string.Empty);
            }
        }

        public void Read(IProtocolReader reader)
        {
            Reset();

            using (reader.ReadBeginStructOrThrow(ContainsFilterKey))
            {
                LayoutVersion = reader.ReadValueOrThrow<int>(LayoutVersionKey);
                Value = reader.ReadStringOrThrow(ValueKey);
            }
        }
    }
}
