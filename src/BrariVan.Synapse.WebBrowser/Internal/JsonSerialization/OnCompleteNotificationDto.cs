/*
 * Completion notice for a request; its id is read from key guid rather than requestId.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class OnCompleteNotificationDto
    {
        [JsonProperty("guid")]
        public string RequestId { get; set; }

        public override string ToString()
        {
            return $"{{RequestId: {RequestId}}}";
        }
    }
}
