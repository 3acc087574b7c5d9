/*
 * JSON shape of a broker reference, holding its id and machine name as strings.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class BrokerReferenceDto
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("machineName")]
		public string MachineName { get; set; }
	}
}
