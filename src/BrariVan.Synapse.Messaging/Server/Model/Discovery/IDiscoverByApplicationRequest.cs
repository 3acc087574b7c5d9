/*
 * Requests discovery by an application reference; its DiscoveryLocation flag chooses the local
 * machine, remote ones, or both.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal interface IDiscoverByApplicationRequest : ITransit
    {
        IApplicationReference Application { get; }
        DiscoveryLocation DiscoveryLocation { get; }
    }
}
