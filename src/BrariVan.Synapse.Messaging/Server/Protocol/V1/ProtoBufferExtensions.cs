/*
 * Encodes a protocol message in two layers. The message is serialized alone, and those bytes are
 * wrapped in an envelope with the message type and request id, which is then serialized and
 * returned.
 */
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    /// <summary>
    /// Helpers extensions for encoding/decoding protocol entities into/from protocol buffers
    /// </summary>
    internal static class ProtoBufferExtensions
    {
        public static byte[] Convert(this IProtocolMessage protocolMessage, System.Guid requestId)
        {
            var buffer = ProtoHelper.Serialize<IExtensible>((IExtensible)protocolMessage);
            var dto = new EnvelopeMessage(protocolMessage.MessageType, buffer, requestId);
            return ProtoHelper.Serialize(dto);
        }
    }
}
