/*
 * A protocol processor that adds a Start method taking the messaging connection to process.
 */
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal interface IMainProcessor : IProtocolProcessor
    {
        void Start(IMessagingConnection connection);
    }
}
