/*
 * JSON discovery request that carries a request id and an action reference; ToString prints both
 * fields.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class DiscoverByActionRequestDto : RequestDto
	{
		[JsonProperty("requestId")]
		public override string RequestId { get; set; }

		[JsonProperty("action")]
		public ActionReferenceDto ActionReference { get; set; }

		public override string ToString()
		{
			return $"{{RequestId: {RequestId}, ActionReference: {ActionReference}}}";
		}
	}
}
