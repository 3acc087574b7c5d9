/*
 * JSON request body holding a "sinceTs" timestamp and a WhatsNewChannelType under "channel".
 */
using Newtonsoft.Json;
using BrariVan.Toolbar.DataAccess.WhatsNew;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    internal class GetReadWhatsNewRequest
    {
        [JsonProperty("sinceTs")]
        public long SinceTs { get; set; }

        [JsonProperty("channel")]
        public WhatsNewChannelType Channel { get; set; }
    }
}
