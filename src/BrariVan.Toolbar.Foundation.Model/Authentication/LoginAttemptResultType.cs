/*
 * What a login attempt ended with: credentials, limited mode or retry.
 */
namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public enum LoginAttemptResultType
    {
        CredentialEntered,
        LimitedModeSelected,
        TryAgainSelected,
    }
}
