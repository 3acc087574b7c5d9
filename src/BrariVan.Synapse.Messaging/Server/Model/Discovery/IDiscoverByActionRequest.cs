/*
 * Requests discovery by an action reference, restricted by a DiscoveryLocation flag to local,
 * remote or both.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal interface IDiscoverByActionRequest : ITransit
    {
        IActionReference Action { get; }
        DiscoveryLocation DiscoveryLocation { get; }
    }
}
