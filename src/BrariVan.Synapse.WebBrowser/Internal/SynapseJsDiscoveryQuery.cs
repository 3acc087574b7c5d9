/*
 * Holds the mutable criteria for a discovery query. The constructor sets Mode to both the Service
 * and ServiceInstances flags and Location to Global, and every other criterion starts null.
 */
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Client;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	internal sealed class SynapseJsDiscoveryQuery
	{
		public SynapseJsDiscoveryQuery()
		{
			Mode = DiscoveryMode.Service | DiscoveryMode.ServiceInstances;
			Location = DiscoveryLocation.Global;
		}

		public IApplicationReference ApplicationReference { get; set; }
		public int? Instance { get; set; }
		public string MachineName { get; set; }
		public IMessageReference InputMessageReference { get; set; }
		public IMessageReference OutputMessageReference { get; set; }
		public IActionReference ActionReference { get; set; }
		public IBrokerReference BrokerReference { get; set; }
		public DiscoveryMode Mode { get; set; }
		public DiscoveryLocation Location { get; set; }

		public override string ToString()
		{
			// The doubled braces produce literal braces, so all nine properties print as "{Name:
			// value, ...}"; null values print as empty text.
			return string.Format("{{{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11}, {12}: {13}, {14}: {15}, {16}: {17}}}",
				nameof(ApplicationReference), ApplicationReference,
				nameof(Instance), Instance,
				nameof(MachineName), MachineName,
				nameof(InputMessageReference), InputMessageReference,
				nameof(OutputMessageReference), OutputMessageReference,
				nameof(ActionReference), ActionReference,
				nameof(BrokerReference), BrokerReference,
				nameof(Mode), Mode,
				nameof(Location), Location);
		}
	}
}
