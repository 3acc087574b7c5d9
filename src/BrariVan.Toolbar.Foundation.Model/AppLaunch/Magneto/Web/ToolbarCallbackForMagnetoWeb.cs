/*
 * Receives callbacks from Magneto web and maps them to toolbar services: descriptor lookup by
 * entry point id, close and reload by browser app id, opening support contacts, confirming a
 * session restart and saving a default window state. The descriptor lookup uses the Begin/End
 * asynchronous pattern over a thread-pool task. Close, reload and save are moved to the thread
 * pool and not awaited, with failures logged, so the callback returns before the work is done.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// WCF keeps one instance for all calls and lets calls run in parallel. The fields are readonly
    /// and set only in the constructor, so parallel calls do not change this object's state.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class ToolbarCallbackForMagnetoWeb : IToolbarCallbackForMagnetoWeb
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarCallbackForMagnetoWeb>();

        private readonly IMagnetoWebAppDetailsCache _magnetoWebAppDetailsCache;
        private readonly IWebBrowserAppCache _webBrowserAppCache;
        private readonly ISessionRestartConfirmationService _sessionRestartConfirmationService;
        private readonly IDefaultAppStateService _defaultAppStateService;
        private readonly ISupportService _supportService;

        public ToolbarCallbackForMagnetoWeb(IMagnetoWebAppDetailsCache magnetoWebAppDetailsCache,
            IWebBrowserAppCache webBrowserAppCache,
            ISessionRestartConfirmationService sessionRestartConfirmationService,
            IDefaultAppStateService defaultAppStateService,
            ISupportService supportService)
        {
            _magnetoWebAppDetailsCache = magnetoWebAppDetailsCache;
            _webBrowserAppCache = webBrowserAppCache;
            _sessionRestartConfirmationService = sessionRestartConfirmationService;
            _defaultAppStateService = defaultAppStateService;
            _supportService = supportService;
        }

        /// <summary>
        /// Starts the cache lookup on the thread pool and wraps the task as an IAsyncResult. WCF
        /// completes the call by passing that object to EndGetBrowserApplicationDescriptor.
        /// </summary>
        public IAsyncResult BeginGetBrowserApplicationDescriptor(string entryPointInstanceId, AsyncCallback asyncCallback, object asyncState)
        {
            Log.InfoFormat("GetBrowserApplicationDescriptor({0})", entryPointInstanceId);
            var descriptionTask = TaskHelper.ScheduleOnThreadPool(() => _magnetoWebAppDetailsCache.Get(entryPointInstanceId));
            return TaskHelper.ToApm(descriptionTask, asyncCallback, asyncState);
        }

        /// <summary>
        /// Expects the task produced by the Begin method. Result blocks until it finishes and wraps
        /// a lookup failure in an AggregateException, which is logged and rethrown so WCF reports
        /// the call as failed.
        /// </summary>
        public BrowserAppDescriptorDto EndGetBrowserApplicationDescriptor(IAsyncResult completedTask)
        {
            try
            {
                return ((Task<BrowserAppDescriptorDto>) completedTask).Result;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Error while getting browser dto", ex);
                throw;
            }
        }

        /// <summary>
        /// An id missing from the cache is treated as already closed and only logged. For a known
        /// id, ForceClose runs on the thread pool, and a failure is logged with the id.
        /// </summary>
        public void OnBrowserClosed(int browserAppId)
        {
            Log.InfoFormat("OnBrowserWindowClosed({0})", browserAppId);

            var entryPoint = _webBrowserAppCache.GetSafe(browserAppId);
            if (entryPoint != null)
            {
                TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() => { entryPoint.ForceClose(); }).IgnoreAwait(Log, "Failed to close browser app with id={0}", browserAppId);
                return;
            }

            Log.Info($"Browser {browserAppId} already have been closed");
        }

        /// <summary>
        /// Same lookup and scheduling as OnBrowserClosed, but it reloads the app instead of closing
        /// it.
        /// </summary>
        public void OnBrowserReload(int browserAppId)
        {
            Log.InfoFormat("OnBrowserWindowClosed({0})", browserAppId);

            var entryPoint = _webBrowserAppCache.GetSafe(browserAppId);
            if (entryPoint != null)
            {
                TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() => { entryPoint.ReloadApp(); }).IgnoreAwait(Log, "Failed to reload browser app with id={0}", browserAppId);
                return;
            }

            Log.Info($"Browser {browserAppId} already have been closed");
        }

        /// <summary>
        /// The browser app id is only logged. Opening the contact details is not awaited, and a
        /// failure is logged.
        /// </summary>
        public void OpenSupportContacts(int browserAppId)
        {
            Log.Info(
                $"{nameof(OpenSupportContacts)} Support contacts requested by: {browserAppId}");
            _supportService.OpenContactDetailsAsync()
                .IgnoreAwait(Log, "Failed to open contact details");
        }

        public void OnSessionRestartConfirmed()
        {
            Log.InfoFormat($"{nameof(OnSessionRestartConfirmed)}()");
            _sessionRestartConfirmationService.ConfirmSessionRestart();
        }

        /// <summary>
        /// Copies width, height, maximized flag and serialized inner layout into
        /// AppWindowStatePreferences and saves them on the thread pool under appKey. A failure is
        /// logged with the app key.
        /// </summary>
        public void SaveBrowserWindowDefaultState(string appKey, BrowserWindowStateDto browserWindowState)
        {
            Log.InfoFormat("Saving browser window state as default for app {0}: {1}", appKey, browserWindowState);
            TaskHelper.ScheduleOnThreadPoolWithCorrelationID(
                    () =>
                    {
                        _defaultAppStateService.SaveDefaultWindowState(appKey,
                            new AppWindowStatePreferences
                            {
                                Width = browserWindowState.Width,
                                Height = browserWindowState.Height,
                                IsMaximized = browserWindowState.IsMaximized,
                                SerializedInnerLayout = browserWindowState.SerializedInnerLayout
                            });
                    })
                .IgnoreAwait(Log, "Exception while saving default app window state for {0}", appKey);
        }
    }
}
