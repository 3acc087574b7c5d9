/*
 * Declares a browser callback whose calls can be switched off and back on, and a factory that
 * wraps an existing IWebLoginBrowserCallback in one.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    internal interface ISuspendableBrowserCallbackWrapperFactory
    {
        ISuspendableBrowserCallback Create(IWebLoginBrowserCallback wrappedObject);
    }

    internal interface ISuspendableBrowserCallback: IWebLoginBrowserCallback
    {
        void Suspend();
        void Resume();
    }
}
