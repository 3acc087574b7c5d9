/*
 * Carries what the client declared in the handshake, namely its protocol version and its chosen
 * serialization already mapped to a SerializationInfo, together with its connection, to whoever
 * decides acceptance.
 */
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Serialization;

namespace BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake
{
    internal sealed class HandshakeRequest
    {
        public HandshakeRequest(int version, IMessagingConnection connection, SerializationInfo serialization)
        {
            Version = version;
            Connection = connection;
            Serialization = serialization;
        }

        public int Version { get; private set; }

        public SerializationInfo Serialization { get; private set; }

        public IMessagingConnection Connection { get; private set; }
    }
}
