/*
 * Immutable discovery request that pairs an application reference with a discovery location, keyed
 * by the Id stored in the base model.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    /// <summary>
    /// Discover applications that can serve communication by application name
    /// </summary>
    internal class DiscoverByApplicationRequest : BaseModel, IDiscoverByApplicationRequest
    {
        public DiscoverByApplicationRequest(Guid id,
            IApplicationReference application,
            DiscoveryLocation discoveryLocation) : base(id)
        {
            // Both properties have private setters and are assigned only here, so the request does
            // not change after construction.
            Application = application;
            DiscoveryLocation = discoveryLocation;
        }

        public IApplicationReference Application { get; private set; }
        
        public DiscoveryLocation DiscoveryLocation { get; private set; }
        
        public void Accept(IModelTransitVisitor visitor)
        {
            // Calls the Visit overload chosen by this object's static type.
            visitor.Visit(this);
        }
        
        public override string ToString()
        {
            return $"Discovery by application request: {{Id: {Id}, Application: {Application}, Location: {DiscoveryLocation}}}";
        }
    }
}
