/*
 * Creates a native form authenticator around a basic login controller, using the given auth and
 * login settings.
 */
using System.Windows;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public interface INativeFormAuthenticatorFactory
    {
        INativeFormAuthenticator Create(
            IBasicLoginController controller, AuthSettings authSettings, LoginSettings loginSettings);
    }
}
