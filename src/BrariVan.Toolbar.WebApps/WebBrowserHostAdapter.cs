/*
 * Forwards browser-host operations over WCF to a separate web browser service process. The service
 * address comes from the engine descriptor. Every call goes through the base adapter's WrapWcfCall
 * or WrapWcfCallAsync wrappers. Notifications such as dialog results, menu commands, preference
 * updates and download cancels return nothing to the caller. Other operations return tasks, and
 * the host's Begin/End method pairs are turned into tasks with Task.Factory.FromAsync. Browser
 * creation has its own long timeout. If the caller cancels while a browser is being created, a
 * background job waits for creation to end and force-closes the new browser.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps
{
    [ManualRegistration]
    internal class WebBrowserHostAdapter : BaseWebBrowserAdapter, IWebBrowserHostAdapter, IWebBrowserDownloadAdapter
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostAdapter>();
        /// <summary>
        /// Only CreateWebBrowser passes this ten-minute limit to the wrapper; the other calls in
        /// this class give no timeout of their own.
        /// </summary>
        private static readonly TimeSpan CreateWebBrowserTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Each engine gets its own host address from WebBrowserServiceAddresses, so an adapter
        /// instance talks to exactly one engine's service.
        /// </summary>
        public WebBrowserHostAdapter(BrowserEngineDescriptor engine) : base(WebBrowserServiceAddresses.GetHostAddress(engine))
        {
        }
        
        /// <summary>
        /// _address is the base-class field filled by the constructor's base call.
        /// </summary>
        public string HostAddress => _address.ToString();

        public async Task ExecuteJavaScript(int browserId, string javaScript)
        {
            Log.InfoFormat("Sending ExecuteJavaScript: browserId={0}", browserId);
            await WrapWcfCallAsync(host => host.ExecuteJavaScript(browserId, javaScript)).ConfigureAwait(false);
        }

        public async Task Shutdown()
        {
            Log.InfoFormat("Sending Shutdown");
            Action<IWebBrowserService> action = host => host.Shutdown();
            await WrapWcfCallAsync(action).ConfigureAwait(false);
        }

        public void OnDialogClose(Guid dialogId, WebBrowserDialogResultStatus result)
        {
            Log.InfoFormat("OnDialogClose {0} {1}", dialogId, result);
            WrapWcfCall(host => host.OnDialogClosed(new WebBrowserDialogResultDto
            {
                Id = dialogId,
                Status = result
            }));
        }

        public void CancelDownload(int browserId, uint downloadId)
        {
            Log.Info($"{nameof(CancelDownload)} {downloadId} for browser {browserId}");
            WrapWcfCall(host => host.CancelDownload(browserId, downloadId));
        }
        
        public void OnCommandMenuItemExecuted(string itemKey)
        {
            Log.InfoFormat("OnCommandMenuItemExecuted {0}", itemKey);
            WrapWcfCall(host => host.OnMenuCommandExecuted(new WebBrowserMenuCommandExecutedDto { CommandKey = itemKey }));
        }

        public void OnApplicationVersionUpdated(int browserId)
        {
            // The task is not awaited, so the caller returns at once; TaskHelper.IgnoreAwait is
            // given the log and a message carrying browserId for any failure of the call.
            TaskHelper.IgnoreAwait(
                WrapWcfCallAsync(host => host.OnApplicationVersionUpdated(browserId)), Log,
                "Exception on OnApplicationVersionUpdated, for browserId: {0}", browserId);
        }

        public void OnPreferenceUpdated(PreferenceUpdateDto update)
        {
            Log.Info($"Sending PreferenceUpdate for key: {update.Key}");
            WrapWcfCall(host => host.OnPreferenceUpdated(update));
        }

        public async Task SetCookie(System.Net.Cookie cookie)
        {
            Log.Info($"Sending SetCookie {cookie.Name} on domain={cookie.Domain}, path={cookie.Path}");
            await WrapWcfCallAsync(host => host.SetCookie(cookie)).ConfigureAwait(false);            
        }

        public async Task DeleteCookie(string url, string name)
        {
            Log.Info($"Sending DeleteCookie {name} on url={url}");
            await WrapWcfCallAsync(host => host.DeleteCookie(url, name)).ConfigureAwait(false);            
        }

        public async Task<WebBrowserDto> CreateWebBrowser(int browserId, WebBrowserProperties properties, string logFolder, CancellationToken cancellationToken)
        {
            Log.InfoFormat("Starting creating out-of-process web browser ({0})", properties);
            // An already-cancelled token throws here, before any request reaches the host, so no
            // browser is started and no cleanup is needed.
            cancellationToken.ThrowIfCancellationRequested();
            // EnvironmentVariables is copied into a new Dictionary so the DTO does not hold the
            // same dictionary instance as properties. The token and the ten-minute timeout both go
            // to the wrapper.
            Task<WebBrowserDto> createTask = WrapWcfCallAsync(
                host => Task<WebBrowserDto>.Factory.FromAsync(host.BeginCreateWebBrowser, host.EndCreateWebBrowser, new WebBrowserStartParametersDto
                {
                    BrowserId = browserId,
                    Url = properties.Url,
                    OrigUrl = properties.OrignalUrl,
                    AppKey = properties.AppKey,
                    AppName = properties.AppName,
                    LogFolder = logFolder,
                    AppInstanceId = properties.AppInstanceId,
                    EnvironmentVariables = new Dictionary<string, string>(properties.EnvironmentVariables),
                    ZoomScale = properties.ZoomScale,
                    AnalyticInjection = properties.AnalyticInjection
                }, null), cancellationToken, CreateWebBrowserTimeout);
            // The action passed here is the cancellation path. The host may still be building a
            // browser after the caller stops waiting, so CloseWebBrowserWhenCreated takes the
            // original createTask to clean up after it.
            return await createTask.WithWaitCancellation(cancellationToken,
                () => { CloseWebBrowserWhenCreated(properties, createTask); });
        }
        
        /// <summary>
        /// Runs on the thread pool without being awaited by anyone, and awaits the same createTask
        /// the caller gave up on. If that task faults or is cancelled, no browser id exists and the
        /// method just returns. If it succeeds, the created id is passed to ForceCloseWebBrowser.
        /// Exceptions from this path are logged with the properties rather than thrown.
        /// </summary>
        private void CloseWebBrowserWhenCreated(WebBrowserProperties properties, Task<WebBrowserDto> createTask)
        {
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(async () =>
                    {
                        Log.DebugFormat("Browser ({0}). Cancellation action. Waiting for browser to be created", properties);

                        int id;
                        try
                        {
                            var webBrowserDto = await createTask.ConfigureAwait(false);
                            id = webBrowserDto.Id;
                        }
                        catch (Exception ex)
                        {
                            Log.InfoFormat("Browser has not been created - no need to close. Exception: {0}", ex.Message);
                            return;
                        }

                        Log.DebugFormat("Browser {0} ({1}). Cancellation action. Closing created browser", id, properties);
                        await ForceCloseWebBrowser(id).ConfigureAwait(false);
                    }
                ), Log, "Browser {0}. Exception on cancellation", properties);
        }

        public async Task<int> PreloadWebBrowser(int browserId, string preloadUrl, string appKey, string logFolder)
        {
            // CancellationToken.None is used both here and in the wrapper call, so a preload
            // cannot be cancelled once started. The result is the int returned by
            // EndPreloadWebBrowser.
            return await TaskHelper.RunOnThreadPool(async () =>
            {
                Log.Info($"Preload web browser {browserId}, {preloadUrl}, {appKey}");
                var parameters = new WebBrowserPreloadParametersDto
                {
                    BrowserId = browserId,
                    Url = preloadUrl,
                    LogFolder = logFolder,
                    AppKey = appKey
                };
                return await WrapWcfCallAsync(host => Task<int>.Factory.FromAsync(host.BeginPreloadWebBrowser, host.EndPreloadWebBrowser, parameters, null)).ConfigureAwait(false);
            }, CancellationToken.None);
        }
        
        public async Task<System.Security.SecureString> AuthenticateWebBrowser(AuthenticationParametersDto parameters, CancellationToken cancellationToken)
        {
            // Cancellation is checked before the thread-pool hop. The same token is then passed to
            // the wrapper and to WithWaitCancellation. Unlike CreateWebBrowser, no cleanup action
            // runs on cancel.
            cancellationToken.ThrowIfCancellationRequested();
            return await TaskHelper.RunOnThreadPool(async () =>
            {
                Log.Info($"Authenticate web browser {parameters.BrowserId}, {parameters.AuthenticatedUrl}");
                var result = await WrapWcfCallAsync(host => Task<AuthenticationResult>.Factory.FromAsync(host.BeginAuthenticate, host.EndAuthenticate, parameters, null), cancellationToken)
                    .WithWaitCancellation(cancellationToken)
                    .ConfigureAwait(false);
               // Only the CtToken field of the AuthenticationResult is returned, converted to a
               // SecureString.
               return result.CtToken.ToSecureString();
            }, cancellationToken);
        }

        public async Task<System.Security.SecureString> NavigateAndReadCookie(NavigateAndReadCookieParametersDto parameters, CancellationToken cancellationToken)
        {
            // The same cancellation pattern as AuthenticateWebBrowser applies: checked up front,
            // then handed to both the wrapper and the wait.
            cancellationToken.ThrowIfCancellationRequested();
            return await TaskHelper.RunOnThreadPool(async () =>
            {
                Log.Info($"Navigate and read cookie {parameters.BrowserId}, {parameters.StartingUrl}");
                var result = await WrapWcfCallAsync(host => Task<string>.Factory.FromAsync(host.BeginNavigateAndReadCookie, host.EndNavigateAndReadCookie, parameters, null), cancellationToken)
                    .WithWaitCancellation(cancellationToken)
                    .ConfigureAwait(false);
                // The plain string from EndNavigateAndReadCookie is converted to a SecureString
                // before it leaves this method.
                return result.ToSecureString();
            }, cancellationToken);
        }
    }
}
