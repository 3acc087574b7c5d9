/*
 * Immutable discovery request that holds the action to match and where to search, identified by
 * the Id passed to the base model.
 */
using System;
using System.Reactive;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    /// <summary>
    /// Discover applications that serve particular action
    /// </summary>
    internal sealed class DiscoverByActionRequest : BaseModel, IDiscoverByActionRequest
    {
        public DiscoverByActionRequest(Guid id,
            IActionReference action,
            DiscoveryLocation discoveryLocation) : base(id)
        {
            Action = action;
            DiscoveryLocation = discoveryLocation;
        }

        /// <summary>
        /// Action to discover applications that serves it
        /// </summary>
        public IActionReference Action { get; private set; }

        public DiscoveryLocation DiscoveryLocation { get; private set; }
        
        public void Accept(IModelTransitVisitor visitor)
        {
            // Double dispatch: the static type of this selects the matching Visit overload on the
            // visitor.
            visitor.Visit(this);
        }

        public override string ToString()
        {
            // Doubled braces emit literal braces, e.g. "Discovery by action request: {Id: ...,
            // Action: ..., Location: ...}".
            return $"Discovery by action request: {{Id: {Id}, Action: {Action}, Location: {DiscoveryLocation}}}";
        }
    }
}
