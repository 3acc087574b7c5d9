/*
 * JSON discovery request that carries a request id and an application reference; ToString prints
 * both fields.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class DiscoverByApplicationRequestDto : RequestDto
	{
		[JsonProperty("requestId")]
		public override string RequestId { get; set; }

		[JsonProperty("application")]
		public ApplicationReferenceDto ApplicationReference { get; set; }

		public override string ToString()
		{
			return $"{{RequestId: {RequestId}, ApplicationReference: {ApplicationReference}}}";
		}
	}
}
