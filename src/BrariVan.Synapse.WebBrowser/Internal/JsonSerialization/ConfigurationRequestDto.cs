/*
 * JSON request that carries a request id, a context id and an application reference under the
 * camel-case names set in the attributes; ToString prints all three.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class ConfigurationRequestDto : RequestDto
	{
		[JsonProperty("requestId")]
		public override string RequestId { get; set; }

		[JsonProperty("contextId")]
		public string ContextId { get; set; }

		[JsonProperty("application")]
		public ApplicationReferenceDto ApplicationReference { get; set; }

		public override string ToString()
		{
			return $"{{{nameof(RequestId)}: {RequestId}, {nameof(ContextId)}: {ContextId}, {nameof(ApplicationReference)}: {ApplicationReference}}}";
		}
	}
}
