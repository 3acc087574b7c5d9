/*
 * Relays calls from a hosted web browser to the toolbar's IBrowserActionsHandler and settings
 * provider. Notification calls such as launching an app, opening the app market, adding or
 * deleting apps, favorites and SAML changes are logged. They then start work through TaskHelper,
 * and the resulting task goes to IgnoreAwait instead of being awaited, so the browser's call
 * returns without waiting. Query calls use Begin/End pairs: Begin hands a Task to
 * TaskHelper.ToApm, and End reads the task's result. Host settings come from the factory at
 * construction and are returned unchanged.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrowserEngineDescriptor = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.BrowserEngineDescriptor;
using LaunchMode = BrariVan.Toolbar.Applications.Contracts.LaunchMode;
using LaunchParameters = BrariVan.Toolbar.Applications.Contracts.LaunchParameters;
using NativeWindowsMessage = BrariVan.Toolbar.Foundation.Native.NativeWindowsMessage;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    /// <summary>
    /// One instance is built per browser engine; every field is readonly and set only in the
    /// constructor.
    /// </summary>
    internal class WebBrowserHostCallbackHandler : IWebBrowserHostCallback
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostCallbackHandler>();

        private readonly BrowserEngineDescriptor _browserEngineDescriptor;
        private readonly IBrowserActionsHandler _browserActionsHandler;
        private readonly IWebBrowserHostSettingsProvider _webBrowserSettingsProvider;
        /// <summary>
        /// Fetched once by the factory before construction; GetHostSettings returns this same
        /// object on every call and does not query the provider again.
        /// </summary>
        private readonly WebBrowserHostSettingsDto _webBrowserHostSettingsDto;

        public WebBrowserHostCallbackHandler(
            BrowserEngineDescriptor browserEngineDescriptor,
            IBrowserActionsHandler browserActionsHandler,
            IWebBrowserHostSettingsProvider webBrowserSettingsProvider,
            WebBrowserHostSettingsDto webBrowserHostSettingsDto)
        {
            _browserEngineDescriptor = browserEngineDescriptor;
            _browserActionsHandler = browserActionsHandler;
            _webBrowserSettingsProvider = webBrowserSettingsProvider;
            _webBrowserHostSettingsDto = webBrowserHostSettingsDto;
        }

        public void LaunchApp(string appKey, LaunchAppParameters parameters = null)
        {
            Log.Info($"LaunchApp: {nameof(appKey)}={appKey}, {nameof(parameters)}={parameters}");

            // Every launch from this callback is recorded with the same referrer, whatever the
            // caller passes.
            const LaunchReferrer launchReferrer = LaunchReferrer.EmbeddedAppBrowseApp;

            string locationName = parameters?.LocationName;
            string locationUrl = parameters?.LocationUrl;
            string appParameters = parameters?.AppParameters;
            // When parameters is null, parameters?.LaunchMode is null too, so the dereference in
            // the third branch only runs with non-null parameters. Parsing ignores case, so any
            // casing of a member name is accepted. An unknown name throws ArgumentException on the
            // calling thread, before anything is scheduled.
            LaunchMode? launchMode = parameters?.LaunchMode is null
                ? (LaunchMode?) null
                : (LaunchMode) Enum.Parse(typeof(LaunchMode), parameters.LaunchMode, true);
            // These options are fixed here; the browser can set only location, app parameters,
            // launch mode, topmost and size.
            bool ignoreDefaultAppParameters = false;
            bool ignoreDefaultAppParametersSpecified = false;
            bool ignoreInternetOptions = true;
            bool windowless = false;
            bool debug = false;
            bool isTopmost = parameters?.IsTopmost ?? false;
            int? width = parameters?.Width;
            int? height = parameters?.Height;

            // Arguments are positional, so their order must match the LaunchParameters
            // constructor; swapping two values of the same type would compile and silently set the
            // wrong option.
            LaunchParameters launchParameters = new LaunchParameters(
                launchReferrer,
                null,
                locationName,
                locationUrl,
                appParameters,
                launchMode,
                null,
                null,
                null,
                ignoreDefaultAppParameters,
                ignoreDefaultAppParametersSpecified,
                null,
                ignoreInternetOptions,
                windowless,
                null,
                null,
                debug,
                debug,
                isTopmost,
                null,
                width,
                height,
                null);

            // The launch runs inside the lambda, not on the browser's calling thread. Only the
            // options built above are captured, so parsing errors surface here, but launch
            // failures do not.
            Task scheduledTask = TaskHelper.ScheduleOnThreadPool(() => _browserActionsHandler.LaunchAppWithErrorHandling(appKey, launchParameters));
            TaskHelper.IgnoreAwait(scheduledTask, Log, nameof(LaunchApp));
        }

        public void OpenAppMarket()
        {
            Log.Debug($"{nameof(OpenAppMarket)}");

            Task scheduledTask = TaskHelper.ScheduleOnThreadPool(() => _browserActionsHandler.OpenAppMarketWithErrorHandling());
            TaskHelper.IgnoreAwait(scheduledTask, Log, nameof(OpenAppMarket));
        }

        public void AppDeleted(string id)
        {
            Log.DebugFormat("{0} {1}={2}", nameof(AppDeleted), nameof(id), id);

            Task scheduledTask = TaskHelper.ScheduleOnThreadPool(() => _browserActionsHandler.AppDeleted(id));
            TaskHelper.IgnoreAwait(scheduledTask, Log, nameof(AppDeleted));
        }

        public void AppAdded(string id)
        {
            Log.DebugFormat("{0} {1}={2}", nameof(AppAdded), nameof(id), id);

            Task scheduledTask = TaskHelper.ScheduleOnThreadPool(() => _browserActionsHandler.AppAdded(id));
            TaskHelper.IgnoreAwait(scheduledTask, Log, nameof(AppAdded));
        }

        public void FavoritesChanged(string apps)
        {
            Log.DebugFormat("{0} {1}={2}", nameof(FavoritesChanged), nameof(apps), apps);

            Task scheduledTask = TaskHelper.ScheduleOnThreadPool(() => _browserActionsHandler.FavoritesChanged(apps));
            TaskHelper.IgnoreAwait(scheduledTask, Log, nameof(FavoritesChanged));
        }

        public void SamlChanged(string saml)
        {
            // Unlike the other notifications, the SAML value itself is not written to the log.
            Log.DebugFormat("{0}", nameof(SamlChanged));

            // The lambda is async, so the scheduled task covers the awaited SamlChanged task
            // rather than only its synchronous start.
            Task scheduledTask = TaskHelper.ScheduleOnThreadPool(async () => { await _browserActionsHandler.SamlChanged(saml); });
            TaskHelper.IgnoreAwait(scheduledTask, Log, nameof(SamlChanged));
        }

        public WebBrowserHostSettingsDto GetHostSettings()
        {
            Log.DebugFormat("{0} for browser {1}", nameof(GetHostSettings), _browserEngineDescriptor);
            return _webBrowserHostSettingsDto;
        }

        /// <summary>
        /// The provider's task is started at once; ToApm adapts it to the IAsyncResult the caller
        /// passes back to EndIsBrowserUiEventPropagationEnabled.
        /// </summary>
        public IAsyncResult BeginIsBrowserUiEventPropagationEnabled(AsyncCallback asyncCallback, object asyncState)
        {
            return TaskHelper.ToApm(_webBrowserSettingsProvider.IsBrowserUiEventPropagationEnabled(), asyncCallback, asyncState);
        }

        public bool EndIsBrowserUiEventPropagationEnabled(IAsyncResult completedTask)
        {
            try
            {
                // The cast expects the IAsyncResult to be a Task<bool>; anything else throws
                // InvalidCastException. Result blocks until completion, and a faulted task throws
                // AggregateException. Both cases are logged below.
                return ((Task<bool>) completedTask).Result;
            }
            catch (Exception ex)
            {
                Log.Error($"Error while calling {nameof(EndIsBrowserUiEventPropagationEnabled)}", ex);
                // Rethrown after logging so the caller of End still sees the failure.
                throw;
            }
        }

        public void OnClientClicked(WebBrowserUiEventDto eventData)
        {
            Log.DebugFormat("{0}", nameof(OnClientClicked));
            NativeWindowsMessage nativeWindowsMessage = new NativeWindowsMessage
                                                        {
                                                            WindowsMessage = (GarlaTro.UI.WinAPI.WindowsMessage) eventData.WindowsMessage,
                                                            Target = eventData.Target,
                                                            Timestamp = eventData.Timestamp
                                                        };
            // Unlike the other notifications, this is not scheduled: the handler's synchronous
            // part runs on the calling thread, and only the returned task is left unawaited.
            Task task = _browserActionsHandler.OnClientClicked(nativeWindowsMessage);
            TaskHelper.IgnoreAwait(task, Log, nameof(OnClientClicked));
        }

        public IAsyncResult BeginGetPermissionsAsync(string domain, AsyncCallback callback, object asyncState)
        {
            Log.DebugFormat("{0} {1}={2}", "GetPermissions", nameof(domain), domain);

            // GetPermissions is called synchronously inside Begin, so any exception thrown before
            // it returns a task reaches the caller of Begin directly.
            Task<string[]> apiResult = _browserActionsHandler.GetPermissions(domain);

            return TaskHelper.ToApm(apiResult, callback, asyncState);
        }

        public string[] EndGetPermissionsAsync(IAsyncResult asyncResult)
        {
            // Takes the string[] result from the task started in BeginGetPermissionsAsync, using
            // the given message if the task failed.
            return TaskHelper.EndAsyncResultTask<string[]>(asyncResult, "Error on performing GetPermissions");
        }
    }
}
