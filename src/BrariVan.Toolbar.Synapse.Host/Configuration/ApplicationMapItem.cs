/*
 * An immutable pair linking a Synapse component id to an application key, which
 * ApplicationMap.GetAllItems builds from each map entry.
 */
namespace BrariVan.Toolbar.Synapse.Host.Configuration
{
	internal sealed class ApplicationMapItem
	{
		public ApplicationMapItem(string synapseComponentId, string applicationKey)
		{
			SynapseComponentId = synapseComponentId;
			ApplicationKey = applicationKey;
		}

		public string SynapseComponentId { get; }

		public string ApplicationKey { get; }

		public override string ToString()
		{
			return "{" + SynapseComponentId + ", " + ApplicationKey + "}";
		}
	}
}
