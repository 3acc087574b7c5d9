/*
 * Next-value notice for a request: the id under key guid and the value as a raw JToken, so any
 * JSON shape passes through.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class OnNextNotificationDto
    {
        [JsonProperty("guid")]
        public string RequestId { get; set; }

        [JsonProperty("value")]
        public JToken Data { get; set; }

        public override string ToString()
        {
            return $"{{RequestId: {RequestId}, Data: {Data}}}";
        }
    }
}
