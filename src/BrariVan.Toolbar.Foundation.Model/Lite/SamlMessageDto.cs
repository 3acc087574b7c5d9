/*
 * JSON shape of the SAML message. Each value travels as Base64 of its UTF-8 text under a fixed
 * camel-case property name, and an empty string stands for a missing value.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public class SamlMessageDto
    {
        public SamlMessageDto(string webSsoSamlBase64, string cidpSamlBase64)
        {
            WebSsoSamlBase64 = webSsoSamlBase64;
            CidpSamlBase64 = cidpSamlBase64;
        }

        [JsonProperty("webSsoSamlBase64")]
        public string WebSsoSamlBase64{ get; set; }

        [JsonProperty("cidpSamlBase64")]
        public string CidpSamlBase64{ get; set; }
    }
}
