using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    /// <summary>
    /// Failure codes in the login response; each member maps to the upper-case string the service
    /// sends.
    /// </summary>
    internal enum AuthenticationFailureReason
    {
        [JsonProperty("INVALID_CREDENTIALS")]
        InvalidCredentials,
        [JsonProperty("MUST_CHANGE_PASSWORD")]
        MustChangePassword,
        [JsonProperty("ACCOUNT_DISABLED")]
        AccountDisabled,
        [JsonProperty("PASSWORD_EXPIRED")]
        PasswordExpired,
        [JsonProperty("INVALID_SAML"), JsonConverter(typeof(StringEnumConverter))]
        InvalidSaml,
        [JsonProperty("INVALID_PASSWORD_CHARS")]
        InvalidPasswordChars,
        [JsonProperty("TINS_NOT_FOUND")]
        TINSNotFound,
        [JsonProperty("SSO_DISABLED")]
        SsoDisabled,
        [JsonProperty("UNKNOWN_USER")]
        UnknownUser
    }
}
