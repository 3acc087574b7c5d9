/*
 * Maps the wire JSON keys type, id and payload. The payload stays a raw string, even when it holds
 * nested JSON.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource.Protocol
{
    internal sealed class DtoMessage
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("id")]
        public string ContextId { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
    }
}
