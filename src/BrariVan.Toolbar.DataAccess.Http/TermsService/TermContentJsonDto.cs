/*
 * Maps the JSON object whose "content" property holds base64 term text.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.TermsService
{
    public class TermContentJsonDto
    {
        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
