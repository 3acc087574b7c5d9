/*
 * JSON shape of an invocation's originator: its application reference under key originator, its
 * instance number and an optional broker.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class InvocationContextDto
    {
        [JsonProperty("originator")]
        public ApplicationReferenceDto ApplicationReference { get; set; }

        [JsonProperty("instance")]
        public int Instance { get; set; }

        [JsonProperty("broker")]
        public BrokerReferenceDto Broker { get; set; }
    }
}
