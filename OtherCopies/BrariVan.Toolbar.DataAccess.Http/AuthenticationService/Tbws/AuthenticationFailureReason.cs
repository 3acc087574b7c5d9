/*
 * Gives login failure codes a typed form; Newtonsoft's StringEnumConverter matches these
 * EnumMember strings when it converts between JSON text and the members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    /// <summary>
    /// Failure codes in the login response; each member maps to the upper-case string the service
    /// sends.
    /// </summary>
    internal enum AuthenticationFailureReason
    {
        /// <summary>
        /// With no explicit numbers, members take values in declaration order, from 0 here to 8 for
        /// UnknownUser, so inserting a member shifts the numbers of every member after it.
        /// </summary>
        [EnumMember(Value = "INVALID_CREDENTIALS")]
        InvalidCredentials,
        [EnumMember(Value = "MUST_CHANGE_PASSWORD")]
        MustChangePassword,
        [EnumMember(Value = "ACCOUNT_DISABLED")]
        AccountDisabled,
        [EnumMember(Value = "PASSWORD_EXPIRED")]
        PasswordExpired,
        [EnumMember(Value = "INVALID_SAML"), JsonConverter(typeof(StringEnumConverter))]
        InvalidSaml,
        [EnumMember(Value = "INVALID_PASSWORD_CHARS")]
        InvalidPasswordChars,
        [EnumMember(Value = "TINS_NOT_FOUND")]
        TINSNotFound,
        [EnumMember(Value = "SSO_DISABLED")]
        SsoDisabled,
        [EnumMember(Value = "UNKNOWN_USER")]
        UnknownUser
    }
}
