/*
 * JSON shape of an authentication response, read with Newtonsoft.Json, that maps the server's
 * lower-camel keys onto these properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal class AuthenticationResponseDto
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("reason", ItemConverterType = typeof(StringEnumConverter))]
        public AuthenticationFailureReason? FailureReason { get; set; }

        [JsonProperty("securIdState")]
        public string SecurIdState { get; set; }

        [JsonProperty("saml")]
        public string Saml { get; set; }
        
        [JsonProperty("securityQuestionsSet")]
        public bool SecurityQuestionsSet { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore makes a JSON null for these bool fields be skipped, leaving
        /// them false instead of failing deserialization.
        /// </summary>
        [JsonProperty("rbasUser", NullValueHandling = NullValueHandling.Ignore)]
        public bool RbasUser { get; set; }

        [JsonProperty("digipassMigration", NullValueHandling = NullValueHandling.Ignore)]
        public bool DigipassMigration { get; set; }

        [JsonProperty("lastLogin")]
        public string LastLogin { get; set; }
    }
}
