/*
 * Browser callback that can be paused with Suspend and restarted with Resume.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  internal interface ISuspendableBrowserCallback : IWebLoginBrowserCallback {
    void Suspend();
    void Resume();
  }
}
