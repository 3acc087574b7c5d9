/*
 * A protocol processor that registers a connection with its client settings and lets observers
 * learn when a connection is authenticated and when processing is done.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal interface IAuthenticationProcessor : IProtocolProcessor
    {
        void RegisterConnection(IMessagingConnection connection, IClientSettings settings);

        IDisposable SubscribeDoneProcessing(IObserver<IMessagingConnection> observer);
        IDisposable SubscribeAuthenticated(IObserver<IMessagingConnection> observer);
    }
}
