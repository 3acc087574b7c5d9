/*
 * JSON shape naming, under key requestId, the request to dispose; ToString gives a short log form.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class DisposeRequestDto
    {
        [JsonProperty("requestId")]
        public string RequestId { get; set; }

        public override string ToString()
        {
            return $"{{RequestId: {RequestId}}}";
        }
    }
}
