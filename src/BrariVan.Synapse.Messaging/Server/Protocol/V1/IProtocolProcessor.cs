/*
 * The base for protocol processors: it handles raw connection data, publishes requests to
 * observers, accepts transits for a given connection and drops connections.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal interface IProtocolProcessor : IProcessor, IMessageHandler, IObservable<Model.Request.Request>
    {
        void Handle(IMessagingConnection connection, ITransit model);
        void Drop(IMessagingConnection connection);
    }

}
