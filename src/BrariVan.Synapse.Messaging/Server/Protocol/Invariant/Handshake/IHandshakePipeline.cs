/*
 * A disposable handshake pipeline started on a connection that publishes handshake requests to
 * observers and accepts handshake responses.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake
{
    internal interface IHandshakePipeline : IObservable<HandshakeRequest>, IDisposable
    {
        void Start(IMessagingConnection connection);

        void Handle(HandshakeResponse response);
    }
}
