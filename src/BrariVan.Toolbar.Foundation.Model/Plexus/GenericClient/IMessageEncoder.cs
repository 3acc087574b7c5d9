/*
 * Converts between JToken data and bytes for a type id, and also acts as a Plexus Interop
 * marshaller provider.
 */
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using static Google.Protobuf.WireFormat;
using Newtonsoft.Json.Linq;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface IMessageEncoder : IMarshallerProvider
{
    byte[] EncodeMessage(JToken data, string typeId);
    JToken DecodeMessage(byte[] data, string typeId, bool includeEmptyObjects);
}
