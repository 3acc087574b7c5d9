/*
 * Low-level channel to a browser host at HostAddress. It creates and preloads browsers under
 * integer ids chosen by the caller, writing their logs to a given folder. It also runs script,
 * sets and deletes cookies, and shuts the host down. Authentication and cookie reads return their
 * values as SecureString. Dialog results, menu commands, version updates and preference updates
 * are pushed to the host as one-way notifications. Download cancellation comes from the inherited
 * download adapter.
 */
using System;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserHostAdapter : IBaseWebBrowserAdapter, IWebBrowserDownloadAdapter
    {
        string HostAddress { get; }
        
        Task<WebBrowserDto> CreateWebBrowser(int browserId, WebBrowserProperties properties, string logFolder, CancellationToken cancellationToken);

        Task SetCookie(Cookie cookie);

        Task DeleteCookie(string name, string url);

        Task ExecuteJavaScript(int browserId, string javaScript);

        Task Shutdown();

        void OnDialogClose(Guid dialogId, WebBrowserDialogResultStatus result);

        Task<int> PreloadWebBrowser(int browserId, string preloadUrl, string appKey, string logFolder);

        Task<SecureString> AuthenticateWebBrowser(AuthenticationParametersDto parameters, CancellationToken cancellationToken);

        Task<SecureString> NavigateAndReadCookie(NavigateAndReadCookieParametersDto parameters, CancellationToken cancellationToken);

        void OnCommandMenuItemExecuted(string itemKey);

        void OnApplicationVersionUpdated(int browserId);

        void OnPreferenceUpdated(PreferenceUpdateDto update);
    }
}
