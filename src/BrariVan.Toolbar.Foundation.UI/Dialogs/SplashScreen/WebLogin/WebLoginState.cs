/*
 * Stages a web login reports through StateChanged: initializing the browser, browser ready, and
 * authenticating with a Ct session.
 */
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin.BrowserLogin;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  public enum WebLoginState {
    InitializingBrowser,
    BrowserInitialized,
    AuthenticatingWithCtSession
  }
}
