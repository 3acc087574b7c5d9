/*
 * Response that holds an entry's image string under "image".
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    internal class WhatsNewImageResponse
    {
        [JsonProperty("image")]
        public string ImageBase64Url { get; set; }
    }
}
