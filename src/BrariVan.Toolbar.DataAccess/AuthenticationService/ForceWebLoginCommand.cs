/*
 * Commands that force the web login flow into one of five actions.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum ForceWebLoginCommand
    {
        AutoLogin,
        ResetPassword,
        RegisterSecurityDevice,
        QRCodeLogin,
        ChangePassword,
    }
}
