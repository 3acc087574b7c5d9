/*
 * Describes one discovery result: which application and action it names, its message types,
 * whether it streams, its timeout, its instances and an optional broker.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol
{
    public interface IDiscoveryCandidate
    {
        ApplicationReference Application { get; }

        ActionReference Action { get; }

        MessageReference InputMessage { get; }

        MessageReference OutputMessage { get; }

        bool IsStream { get; }

        int TimeoutMs { get; }

        IEnumerable<int> Instances { get; }

        /// <summary>
        /// The getter is annotated CanBeNull, so callers must handle a candidate that has no
        /// broker.
        /// </summary>
        BrokerReference Broker { [CanBeNull] get; }
    }
}
