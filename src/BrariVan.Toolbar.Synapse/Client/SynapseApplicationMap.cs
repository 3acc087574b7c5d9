/*
 * Builds a component-id-to-application-key lookup once from the message's items, then answers
 * lookups against that fixed dictionary.
 */
using System.Collections.Generic;
using BrariVan.Synapse;
using System.Linq;

namespace BrariVan.Toolbar.Synapse.Client
{
    internal sealed class SynapseApplicationMap : ISynapseApplicationMap
    {
        private readonly Dictionary<string, string> _map;

        public SynapseApplicationMap(ApplicationMapMessage1 message)
        {
            // ToDictionary throws if two items share a component id or an id is null.
            _map = message.Items.ToDictionary(
                x => x.SynapseComponentId,
                x => x.ApplicationKey);
        }

        public bool TryGetApplicationKeyBySynapseComponentId(
            string synapseComponentId,
            out string appKey)
        {
            // An absent id gives false and a null appKey.
            return _map.TryGetValue(synapseComponentId, out appKey);
        }
    }
}
