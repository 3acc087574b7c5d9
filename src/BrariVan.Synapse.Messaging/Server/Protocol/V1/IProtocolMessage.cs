/*
 * Tags a protocol message with its payload message type code.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal interface IProtocolMessage
    {
        PayloadMessageType MessageType { get; }
    }
}
