/*
 * Holds the embedded browser for web login, plus its height, wait indicator and waiting text, all
 * settable.
 */
using BrariVan.Toolbar.Foundation.InternetExplorer;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin.BrowserLogin
{
    public interface IBrowserLoginViewModel
    {
        double WebControlHeight { get; set; }

        bool ShowWaitIndicator { get; set; }
        string WaitingText { get; set; }
        IComWebBrowser Browser { get; set; }
    }
}
