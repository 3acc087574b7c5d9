/*
 * Categories of login failure. Members take implicit values from zero in declaration order, so
 * inserting a member renumbers every member after it. Unknown and Other are separate members.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum LoginErrorType
    {
        PasswordExpired,
        InvalidCredentials,
        IntegratedWindowsAuthenticationError,
        WebSSOError,
        AccountLocked,
        ConnectivityError,
        MasAuthenticationRequired,
        NewPinRejected,
        InactiveNortenoLicense,
        RetiredNortenoLicense,
        NonNortenoUser,
        IncorrectAuthenticationType,
        InvalidAzureMfaAccount,
        MissingWebSsoIWAMapping,
        UnsupportedIeVersion,
        LoginUrlUnavailable,
        Unknown,
        Other,
        InvalidServerResponse,
        TooLongPasscode,
        NotAuthenticatedUser
    }
}
