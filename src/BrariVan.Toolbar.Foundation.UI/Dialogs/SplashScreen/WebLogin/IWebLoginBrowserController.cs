/*
 * Runs a web login in a given browser and returns the session, reporting progress through the
 * callback and StateChanged.
 */
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  public interface IWebLoginBrowserController {
    /// <summary>
    /// The cancellation token lets the caller abandon a pending login.
    /// </summary>
    Task<ISession> PerformWebLogin(IWebLoginBrowserCallback browserCallback, IComWebBrowser browser, AuthSettings authSettings, LoginSettings loginSettings, CancellationToken cancellationToken);
    /// <summary>
    /// Raised with WebLoginState values such as InitializingBrowser.
    /// </summary>
    event Action<WebLoginState> StateChanged;
  }
}
