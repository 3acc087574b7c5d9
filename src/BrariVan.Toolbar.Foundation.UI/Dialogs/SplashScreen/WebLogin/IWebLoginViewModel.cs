/*
 * Web login screen contract. PerformWebLogin returns the session, while the header, browser and
 * help view models and the visibility and styling flags feed the view.
 */
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin.BrowserLogin;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  public interface IWebLoginViewModel: ISplashScreenContent {
    Task<ISession> PerformWebLogin();
    ILoginSwitchHeaderViewModel HeaderViewModel { get; }
    IBrowserLoginViewModel BrowserContent { get; }
    /// <summary>
    /// The help content sits beside the browser content; BrowserVisible reports whether the browser
    /// is shown.
    /// </summary>
    INortenoHelpViewModel NortenoHelpContent { get; }
    bool ToolbarStylized{get;}
    bool BrowserVisible { get; }
  }
}
