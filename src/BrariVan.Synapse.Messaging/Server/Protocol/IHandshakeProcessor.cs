/*
 * A processor started on a connection that handles its raw data, publishes handshake requests to
 * observers and accepts handshake responses.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal interface IHandshakeProcessor : IProcessor, IMessageHandler, IObservable<HandshakeRequest>
    {
        void Handle(HandshakeResponse response);

        void Start(IMessagingConnection connection);
    }
}
