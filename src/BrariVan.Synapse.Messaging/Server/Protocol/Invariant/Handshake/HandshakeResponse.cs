/*
 * Holds the verdict on a HandshakeRequest: HandshakeProcessor.Handle sends VersionAccepted when
 * Result is true, and otherwise sends VersionNotAccepted and disposes Connection.
 */
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake
{
    internal sealed class HandshakeResponse
    {
        public HandshakeResponse(bool result, IMessagingConnection connection, HandshakeRequest request)
        {
            Result = result;
            Connection = connection;
            Request = request;
        }

        public bool Result { get; private set; }

        public HandshakeRequest Request { get; private set; }

        public IMessagingConnection Connection { get; private set; }
    }
}
