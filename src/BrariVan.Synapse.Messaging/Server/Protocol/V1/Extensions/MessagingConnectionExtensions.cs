/*
 * Logs and sends a protocol message over a connection. The message is first serialized with
 * protobuf on its own, and those bytes go into an envelope together with the message type and
 * request id. The envelope is then serialized, and that is what the connection receives. Fault
 * messages also have their reason logged at debug level.
 */
using Common.Logging;
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using BrariVan.Synapse.Messaging.Server.Utility;
using Guid = System.Guid;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1.Extensions
{
    internal static class MessagingConnectionExtensions
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(MessagingConnectionExtensions));

        public static void Send(this IMessagingConnection connection, IProtocolMessage protocolMessage, Guid requestId)
        {
            Logger.TraceFormat("Server is sending request {0} of type {1} to {2}", requestId, protocolMessage.MessageType, connection);
            if(protocolMessage.MessageType == PayloadMessageType.FaultMessageType)
            {
                Logger.DebugFormat("FaultMessage reason: {0}", ((FaultMessage)protocolMessage).Reason);
            }
            // The cast to IExtensible throws InvalidCastException for a message that does not
            // implement it. The inner bytes become the envelope payload, so a receiver decodes the
            // envelope first and then the payload according to its type.
            var buffer = ProtoHelper.Serialize<IExtensible>((IExtensible)protocolMessage);
            var dto = new EnvelopeMessage(protocolMessage.MessageType, buffer, requestId);
            connection.SendMessage(ProtoHelper.Serialize(dto));
        }
    }
}
