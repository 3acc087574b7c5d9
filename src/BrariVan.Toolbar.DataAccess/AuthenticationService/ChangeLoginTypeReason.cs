/*
 * Reasons for changing login type: user choice, or a login method being required, unavailable or
 * disallowed.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum ChangeLoginTypeReason
    {
        UserChoice,
        MasAuthenticationRequired,
        WebLoginRequest,
        SecureIdDecomission,
        MsaUnavailable,
        DdsaUnavailable,
        MasBotCredentialsNotAllowed
    }
}
