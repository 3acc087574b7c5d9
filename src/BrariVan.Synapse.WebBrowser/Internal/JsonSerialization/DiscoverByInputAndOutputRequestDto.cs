/*
 * JSON discovery request that carries a request id plus input and output message references under
 * the JSON names "input" and "output"; ToString prints all three fields.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class DiscoverByInputAndOutputRequestDto : RequestDto
	{
		[JsonProperty("requestId")]
		public override string RequestId { get; set; }

		[JsonProperty("input")]
		public MessageReferenceDto InputMessageReference { get; set; }

		[JsonProperty("output")]
		public MessageReferenceDto OutputMessageReference { get; set; }

		public override string ToString()
		{
			return $"{{RequestId: {RequestId}, InputMessageReference: {InputMessageReference}, OutputMessageReference: {OutputMessageReference}}}";
		}
	}
}
