/*
 * Component part holding a settable content serializer and a flag for whether content
 * serialization is supported.
 */
using GarlaTro.UI.Layout;

namespace GarlaTro.UI.Modularity.ComponentParts
{
    public interface IContentSerializerPart
    {
        IContentSerializer ContentSerializer { get; set; }
        bool IsContentSerializationSupported { get; set; }
    }
}
