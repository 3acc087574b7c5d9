using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization
{
    /// <summary>
    /// A layout (of a grid box, a column or a filter) that writes itself through a protocol writer
    /// and reads itself back through a protocol reader.
    /// </summary>
    public interface ISerializableLayout
    {
        void Write(IProtocolWriter writer);

        void Read(IProtocolReader reader);
    }
}
