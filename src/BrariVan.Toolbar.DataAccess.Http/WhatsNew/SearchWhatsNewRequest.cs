/*
 * JSON search request carrying app keys, whether images are wanted, a "sinceTs" timestamp and a
 * channel, each under the name in its JsonProperty attribute.
 */
using Newtonsoft.Json;
using BrariVan.Toolbar.DataAccess.WhatsNew;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    internal class SearchWhatsNewRequest
    {
        [JsonProperty("appKeys")]
        public string[] AppKeys { get; set; }

        [JsonProperty("withImage")]
        public bool WithImage { get; set; }

        [JsonProperty("sinceTs")]
        public long SinceTs { get; set; }

        [JsonProperty("channel")]
        public WhatsNewChannelType Channel { get; set; }
    }
}
