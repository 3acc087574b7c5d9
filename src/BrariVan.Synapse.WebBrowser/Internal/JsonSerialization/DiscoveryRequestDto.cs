/*
 * JSON shape of a discovery request: the inherited request id under key requestId, plus the query
 * to run.
 */
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class DiscoveryRequestDto : RequestDto
    {
        [JsonProperty("requestId")]
        public override string RequestId { get; set; }

        [JsonProperty("query")]
        public DiscoveryQueryDto Query { get; set; }
    }
}
