/*
 * Wraps an existing browser callback in a suspendable one.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  internal interface ISuspendableBrowserCallbackWrapperFactory {
    ISuspendableBrowserCallback Create(IWebLoginBrowserCallback wrappedObject);
  }
}
