/*
 * Returns discovery results as a transit that holds an enumerable of candidates.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal interface IDiscoveryResponse : ITransit
    {
        IEnumerable<IDiscoveryCandidate> Candidates { get; }
    }
}
