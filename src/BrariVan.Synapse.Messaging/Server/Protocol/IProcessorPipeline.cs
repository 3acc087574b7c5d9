/*
 * A pipeline variant started with only a messaging connection and its client settings.
 */
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal interface IProcessorPipeline : IBasicProcessorPipeline
    {
        void Start(IMessagingConnection connection, IClientSettings settings);
    }
}
