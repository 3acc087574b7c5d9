/*
 * Discovery result model holding candidate matches under a model id. Accept dispatches the model
 * to a visitor.
 */
using System;
using System.Collections.Generic;

using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal class DiscoveryResponse : BaseModel, IDiscoveryResponse
    {
        #region Ctor

        public DiscoveryResponse(Guid id, IEnumerable<IDiscoveryCandidate> candidates)
            :
            base(id)
        {
            // The sequence is stored as passed and not enumerated here, so a lazy sequence is
            // evaluated on each read of Candidates.
            Candidates = candidates;
        }

        #endregion

        #region IDiscoveryResponse Members

        public IEnumerable<IDiscoveryCandidate> Candidates { get; private set; }

        #endregion

        #region IModel

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
