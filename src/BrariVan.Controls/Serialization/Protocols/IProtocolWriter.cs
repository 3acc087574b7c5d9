using System;

namespace BrariVan.Controls.Serialization.Protocols
{
    /// <summary>
    /// Writes a layout as nested named structs holding named string fields; disposing the value
    /// WriteBeginStruct returns ends the struct.
    /// </summary>
    public interface IProtocolWriter : IDisposable
    {
        IDisposable WriteBeginStruct(string structName);

        void WriteStringField(string fieldName, string value);
    }
}
