/*
 * Creates a login view model from auth and login settings, or returns the current one.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public interface ILoginViewModelFactory
    {
        ILoginViewModel GetCurrent();

        ILoginViewModel Create(AuthSettings authSettings, LoginSettings loginSettings);
    }
}
