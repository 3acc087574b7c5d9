/*
 * Holds a target URL, a SAML value and an application key as a JSON body whose property names are
 * fixed by the JsonProperty attributes, and whose values are set only through the constructor.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public class GetAuthenticatedUrlDto
    {
        public GetAuthenticatedUrlDto(string targetUrl, string saml, string applicationKey)
        {
            TargetUrl = targetUrl;
            Saml = saml;
            ApplicationKey = applicationKey;
        }

        [JsonProperty("targetUrl")]
        public string TargetUrl { get; private set; }

        [JsonProperty("saml")]
        public string Saml { get; private set; }

        [JsonProperty("applicationKey")]
        public string ApplicationKey { get; private set; }
    }
}
