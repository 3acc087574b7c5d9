/*
 * A pipeline variant whose Start takes an application instance reference in addition to the
 * connection and client settings.
 */
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal interface IMultiMachineProcessorPipeline : IBasicProcessorPipeline
    {
        void Start(IMessagingConnection connection, IClientSettings settings, IApplicationInstanceReference reference);
    }
}
