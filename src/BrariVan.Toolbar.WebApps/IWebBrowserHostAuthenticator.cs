/*
 * Authenticates web apps for a browser host and is disposable. The factory builds one per engine
 * descriptor from a function that maps a string and a cancellation token to a secure string.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    public interface IWebBrowserHostAuthenticator : IDisposable
    {
        Task<bool> EnsureHasAuthenticationCookies(CancellationToken cancellationToken);

        Task<string> AuthenticateWebApp(WebBrowserProperties properties, CancellationToken cancellationToken);
    }

    public interface IWebBrowserHostAuthenticatorFactory
    {
        IWebBrowserHostAuthenticator Create(BrowserEngineDescriptor browserEngineDescriptor, Func<string, CancellationToken, Task<SecureString>> authenticationMethod);
    }
}
