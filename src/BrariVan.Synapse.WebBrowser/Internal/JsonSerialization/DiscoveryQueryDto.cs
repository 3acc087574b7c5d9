/*
 * JSON discovery query in which every member can be null, so a query may set any mix of
 * application, instance number, machine name, broker id, action, input and output message
 * references, mode and location.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class DiscoveryQueryDto
	{
		[JsonProperty("application")]
		public ApplicationReferenceDto ApplicationReference { get; set; }

		/// <summary>
		/// Nullable, so a missing "instance" stays null instead of reading as instance 0.
		/// </summary>
		[JsonProperty("instance")]
		public int? Instance { get; set; }

		[JsonProperty("machineName")]
		public string MachineName { get; set; }

		[JsonProperty("broker")]
		public string BrokerId { get; set; }

		[JsonProperty("action")]
		public ActionReferenceDto ActionReference { get; set; }

		[JsonProperty("input")]
		public MessageReferenceDto InputMessageReference { get; set; }

		[JsonProperty("output")]
		public MessageReferenceDto OutputMessageReference { get; set; }

		[JsonProperty("mode")]
		public DiscoveryModeDto? Mode { get; set; }

		[JsonProperty("location")]
		public DiscoveryLocationDto? Location { get; set; }
	}
}
