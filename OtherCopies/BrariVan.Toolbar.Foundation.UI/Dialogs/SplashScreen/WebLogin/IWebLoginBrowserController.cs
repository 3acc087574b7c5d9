/*
 * Declares the contract for running a web sign-in inside a COM web browser that ends in a session
 * task. It also declares the login stages that the controller reports while such a login runs.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    internal interface IWebLoginBrowserController
    {
        Task<ISession> PerformWebLogin(IWebLoginBrowserCallback browserCallback, IComWebBrowser browser, AuthSettings authSettings,
            LoginSettings loginSettings, CancellationToken cancellationToken);
    }

    internal enum WebLoginState
    {
        FormLoaded,
        AuthenticatingWithCtSession,
        InitializingBrowser
    }
}
