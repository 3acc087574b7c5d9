/*
 * Login steps: passcode, next token, new PIN, or the default step.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum LoginLocation
    {
        Passcode,
        NextToken,
        NewPin,
        Default
    }
}
