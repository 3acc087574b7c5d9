/*
 * JSON discovery request that carries a request id and an input message reference; ToString prints
 * both fields.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class DiscoverByInputRequestDto : RequestDto
	{
		[JsonProperty("requestId")]
		public override string RequestId { get; set; }

		[JsonProperty("input")]
		public MessageReferenceDto InputMessageReference { get; set; }

		public override string ToString()
		{
			return $"{{RequestId: {RequestId}, InputMessageReference: {InputMessageReference}}}";
		}
	}
}
