using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <remarks>
    /// Notifications may be delayed because we cannot rely on the web browsers to send them. Even if they are able to send them, there is a risk w/ cognitive
    /// processes that they will take a long time to handle the notification and the Shell will end up waiting. So we maintain and check the notification queue 
    /// before each request. 
    /// </remarks>
    public interface IWebBrowserHost : IBrowserCookieReceiver
    {
        string HostAddress { get; }

        BrowserEngineDescriptor Engine { get; }

        /// <summary>
        /// Handlers receive the browser id, a string, the engine descriptor and crash details. A
        /// crash can change BrowserId on affected apps.
        /// </summary>
        event Action<int, string, BrowserEngineDescriptor, WebBrowserRendererCrashInfoDto> RendererCrashed;

        Task<IWebBrowser> CreateWebBrowser(WebBrowserProperties properties, 
                                           IProgress<IProgressStatus> progress = null,
                                           IPerformanceMonitor perfMonitor = null,
                                           CancellationToken cancellationToken = default);

        Task CloseWebBrowser(int browserId);

        Task ForceCloseWebBrowser(int browserId);

        Task ExecuteJavaScript(int browserId, string javaScript);

        Task Exit();

        /// <summary>
        /// Completes with an integer once the host has exited. Await it after Exit to observe
        /// shutdown.
        /// </summary>
        Task<int> Exited { get; }

        void OnDialogClose(Guid dialogId, WebBrowserDialogResultStatus result);
        void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto crashInfoDto);
        /// <summary>
        /// The caller chooses the browser id, and the task yields an integer for the preloaded
        /// browser.
        /// </summary>
        Task<int> PreloadWebBrowser(int browserId, string preloadUrl, string appKey, CancellationToken cancellationToken);

        /// <summary>
        /// Awaited so that authentication cookies are in place before browsers need them.
        /// </summary>
        Task EnsureHasAuthenticationCookies();
        void OnCommandMenuItemExecuted(string itemKey);
        void OnApplicationVersionUpdated(int browserId);
        void NotifyPreferenceUpdated(PreferenceUpdateDto update);
        void CancelDownload(int browserId, uint downloadId);
        /// <summary>
        /// Lets callers check which host owns a browser id before routing calls to it.
        /// </summary>
        bool HasBrowserWithId(int browserId);
        /// <summary>
        /// The cookie value comes back as a SecureString. With deleteCookieOnCompletion set, the
        /// cookie is also removed once it has been read.
        /// </summary>
        Task<SecureString> NavigateAndReadCookie(string startingUrl, string endingUrlRegex, string cookieName, bool deleteCookieOnCompletion, CancellationToken cancellationToken);
    }
}
