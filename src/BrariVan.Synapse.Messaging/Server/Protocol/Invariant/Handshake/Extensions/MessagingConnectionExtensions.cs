/*
 * Sends a handshake message in two protobuf layers: the payload is serialized, wrapped in an
 * EnvelopeMessage tagged with its payload type, and then the envelope is serialized and sent.
 */
using BrariVan.Synapse.Messaging.Handshake;
using BrariVan.Synapse.Messaging.Server.Connection;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake.Extensions
{
    internal static class MessagingConnectionExtensions
    {
        public static void Send(this IMessagingConnection connection,
                                HandshakePayloadType payloadType,
                                IExtensible payloadObject)
        {
            var inner = ProtoHelper.Serialize(payloadObject);
            // The tag lets the receiver read the envelope first and choose which payload type to
            // decode.
            var envelope = ProtoHelper.Serialize(new EnvelopeMessage(payloadType, inner));

            connection.SendMessage(envelope);
        }
    }
}
