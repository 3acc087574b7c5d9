/*
 * Error notice for a request: the id under key guid, plus the error's message and stack text as
 * plain strings, with a log-friendly ToString.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class OnErrorNotificationDto
    {
        [JsonProperty("guid")]
        public string RequestId { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("stack")]
        public string Stack { get; set; }

        public override string ToString()
        {
            return $"{{RequestId: {RequestId}, Message: {Message}, Stack: {Stack}}}";
        }
    }
}
