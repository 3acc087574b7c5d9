/*
 * JSON request body that lists entry ids under "whatsNewIds".
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    public class MarkAsReadRequest
    {
        [JsonProperty("whatsNewIds")]
        public string[] WhatsNewIds { get; set; }
    }
}
