/*
 * Requests discovery matched on an input and an output message reference, within the scopes its
 * DiscoveryLocation flag selects.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.References;


namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal interface IDiscoverByParametersRequest : ITransit
    {
        IMessageReference InputMessage { get; }
        IMessageReference OutputMessage { get; }
        DiscoveryLocation DiscoveryLocation { get; }
    }
}
