/*
 * Immutable record that ties one Synapse action reference to a Plexus service name and method
 * name. The constructor sets all three values, and nothing changes them afterwards.
 */
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata
{
	sealed class ActionMapItem
	{
		public ActionMapItem(ActionReference synapseActionReference, string plexusServiceName, string plexusMethodName)
		{
			SynapseActionReference = synapseActionReference;
			PlexusServiceName = plexusServiceName;
			PlexusMethodName = plexusMethodName;
		}

		public ActionReference SynapseActionReference { get; }

		public string PlexusServiceName { get; }

		public string PlexusMethodName { get; }
	}
}
