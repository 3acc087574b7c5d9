/*
 * Creates the web login view model from auth and login settings, or returns the current one.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  public interface IWebLoginViewModelFactory {    
    IWebLoginViewModel Create(AuthSettings authSettings, LoginSettings loginSettings);
    IWebLoginViewModel GetCurrent();
  }
}
