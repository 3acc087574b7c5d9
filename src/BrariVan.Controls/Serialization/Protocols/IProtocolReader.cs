using System;

namespace BrariVan.Controls.Serialization.Protocols
{
    /// <summary>
    /// Reads a layout as nested named structs holding named string fields; disposing the value
    /// ReadBeginStruct returns ends the struct.
    /// </summary>
    public interface IProtocolReader : IDisposable
    {
        IDisposable ReadBeginStruct(out string structName);

        bool TryReadStringField(string fieldName, out string value);
    }
}
