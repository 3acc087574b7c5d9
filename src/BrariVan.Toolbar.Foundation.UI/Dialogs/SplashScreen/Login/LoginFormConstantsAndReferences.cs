/*
 * Exposes a fixed unauthorized-access warning string for the login dialog code.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public static class LoginFormConstantsAndReferences
    {
        public static string UnauthorizedAccessWarningMessage
        {
            get { return "Unauthorized access to this service is prohibited"; }
        }
    }
}
