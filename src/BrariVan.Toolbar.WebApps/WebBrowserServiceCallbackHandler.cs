/*
 * Receives callbacks from an out-of-process web browser service and routes each one by kind. Calls
 * with no browser id go straight to the host callback, the analytic tracker, the support service
 * or the download manager. Per-browser calls are looked up in the shared browser cache and applied
 * to that browser's events consumer. Calls that arrive before the browser is in the cache, or
 * before it has finished embedding, are held in per-id maps: actions are queued, and functions get
 * a task that completes later. OnBrowserAdded replays this held work once the browser's Embedded
 * task ends, OnBrowserRemoved drops or cancels it, and Dispose shuts down every serialized queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.WebApps.Download;
using BrariVan.Toolbar.WebApps.Analytic;

using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

using ServiceBehavior = System.ServiceModel.ServiceBehaviorAttribute;
using InstanceContextMode = System.ServiceModel.InstanceContextMode;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// One instance serves every caller, and calls may run at the same time on different threads,
    /// so all the shared maps below are guarded by locks or are concurrent collections.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    internal class WebBrowserServiceCallbackHandler : IWebBrowserServiceCallback
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger<WebBrowserServiceCallbackHandler>();
        /// <summary>
        /// Static, so every handler instance in the process shares it; it only ever decreases, from
        /// 0, to give popup browsers negative ids.
        /// </summary>
        private static int _popupBrowserCounter = 0;

        private readonly IWebBrowserHostCallback _hostCallbackHandler;
        private readonly IWebBrowserCache _webBrowserCache;
        private readonly IMagnetoWebHostAddresses _magnetoWebHostAddresses;
        private readonly IAppMarketParameterAppender _appMarketParameterAppender;
        private readonly IAppsCache _appsCache;
        private readonly IToolbarDownloadManager _toolbarDownloadManager;
        private readonly ISupportService _supportService;
        private readonly WebAnalyticTracker _webAnalyticTracker;

        /// <summary>
        /// Set first in Dispose and read from task continuations on other threads, so it is
        /// volatile; it only decides whether a failed browser-added continuation is still logged.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Non-serialized actions waiting for a browser id, in arrival order. It is guarded by the
        /// lock on _webBrowserCache, not by a lock of its own.
        /// </summary>
        private readonly Dictionary<int, List<Action<IWebBrowserEventsConsumer>>> _browserIdToPostponedActionsMap =
            new Dictionary<int, List<Action<IWebBrowserEventsConsumer>>>();

        /// <summary>
        /// One completion source per pending function call whose browser was not yet cached. The
        /// source receives the browser when it is added, or is cancelled when it is removed. It is
        /// guarded by the lock on _webBrowserCache.
        /// </summary>
        private readonly Dictionary<int, List<TaskCompletionSource<IWebBrowserEventsConsumer>>> _browserIdToPostponedFunctionsMap =
            new Dictionary<int, List<TaskCompletionSource<IWebBrowserEventsConsumer>>>();

        /// <summary>
        /// Guards _browserIdToSerializedActionsMap, which is kept apart from the _webBrowserCache
        /// lock.
        /// </summary>
        private readonly object _browserIdToSerializedActionsMapAccess = new object();

        /// <summary>
        /// Per-browser FIFO queues for actions that must run one at a time. It is not readonly
        /// because Dispose sets it to null, so code that reads it after disposal must handle null.
        /// </summary>
        private Dictionary<int, BlockingCollection<Action<IWebBrowserEventsConsumer>>> _browserIdToSerializedActionsMap =
            new Dictionary<int, BlockingCollection<Action<IWebBrowserEventsConsumer>>>();

        /// <summary>
        /// Keeps the long-running consumer task for each browser id. TryAdd keeps the first task if
        /// an id is added twice.
        /// </summary>
        private readonly ConcurrentDictionary<int, Task> _serializedActionsConsumers = new ConcurrentDictionary<int, Task>();

        #endregion

        /// <summary>
        /// Subscribes to cache add and remove events here; Dispose undoes both subscriptions, so
        /// the instance must be disposed to stop receiving them.
        /// </summary>
        public WebBrowserServiceCallbackHandler(IWebBrowserHostCallback hostCallbackHandler, IWebBrowserCache webBrowserCache,
            IMagnetoWebHostAddresses magnetoWebHostAddresses, IAppMarketParameterAppender appMarketParameterAppender,
            IAppsCache appsCache, ISupportService supportService, IToolbarDownloadManager toolbarDownloadManager, WebAnalyticTracker webAnalyticTracker)
        {
            _hostCallbackHandler = hostCallbackHandler;
            _webBrowserCache = webBrowserCache;
            _magnetoWebHostAddresses = magnetoWebHostAddresses;
            _appMarketParameterAppender = appMarketParameterAppender;
            _appsCache = appsCache;
            _supportService = supportService;
            _webAnalyticTracker = webAnalyticTracker;
            _toolbarDownloadManager = toolbarDownloadManager;

            _webBrowserCache.BrowserAdded += OnBrowserAdded;
            _webBrowserCache.BrowserRemoved += OnBrowserRemoved;
        }
        
       
        /// <summary>
        /// This method and the ones after it up to OnClientClicked have no browser id; each is
        /// passed straight on to the host callback on the calling thread, with no postponement.
        /// </summary>
        public void LaunchApp(string appKey, LaunchAppParameters parameters)
        {
            _hostCallbackHandler.LaunchApp(appKey, parameters);
        }

        public void OpenAppMarket()
        {
            _hostCallbackHandler.OpenAppMarket();
        }

        public void AppDeleted(string id)
        {
            _hostCallbackHandler.AppDeleted(id);
        }

        public void AppAdded(string id)
        {
            _hostCallbackHandler.AppAdded(id);
        }

        public void FavoritesChanged(string apps)
        {
            _hostCallbackHandler.FavoritesChanged(apps);
        }

        public void SamlChanged(string saml)
        {
            _hostCallbackHandler.SamlChanged(saml);
        }

        public WebBrowserHostSettingsDto GetHostSettings()
        {
            return _hostCallbackHandler.GetHostSettings();
        }

        public IAsyncResult BeginIsBrowserUiEventPropagationEnabled(AsyncCallback asyncCallback, object asyncState)
        {
            return _hostCallbackHandler.BeginIsBrowserUiEventPropagationEnabled(asyncCallback, asyncState);
        }

        public bool EndIsBrowserUiEventPropagationEnabled(IAsyncResult completedTask)
        {
            return _hostCallbackHandler.EndIsBrowserUiEventPropagationEnabled(completedTask);
        }

        public void OnClientClicked(WebBrowserUiEventDto eventData)
        {
            _hostCallbackHandler.OnClientClicked(eventData);
        }

        public void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto crashInfoDto)
        {
            // Goes through the non-serialized path, so a crash reported before the browser is
            // embedded is held and replayed once embedding completes.
            ApplyAction(browserId,
                browser => browser.OnRendererCrashed(crashInfoDto),
                nameof(IWebBrowserEventsConsumer.OnRendererCrashed));
        }

        public IAsyncResult BeginGetPermissionsAsync(string domain, AsyncCallback callback, object asyncState)
        {
            return _hostCallbackHandler.BeginGetPermissionsAsync(domain, callback, asyncState);
        }

        public string[] EndGetPermissionsAsync(IAsyncResult asyncResult)
        {
            return _hostCallbackHandler.EndGetPermissionsAsync(asyncResult);
        }

        public void RegisterMisEvent(int browserId, WebBrowserMisEventDto eventData)
        {
            ApplyAction(browserId,
                browser => browser.RegisterMisEvent(eventData),
                nameof(IWebBrowserServiceCallback.RegisterMisEvent));
        }

        /// <summary>
        /// The analytic methods carry no browser id and go straight to the tracker, so they are
        /// never postponed.
        /// </summary>
        public void RegisterAnalyticEvent(string analyticEvent)
        {
            _webAnalyticTracker.RegisterAnalyticEvent(analyticEvent);
        }

        public void RegisterAPIAnalyticEvent(string @object, string context)
        {
            _webAnalyticTracker.RegisterAPIAnalyticEvent(@object, context);
        }

        public void RegisterRamUsageReportEvent(BrariVan.Toolbar.WebBrowsers.Contracts.Analytic.RamUsageStatInfoDto ramUsageStatInfoDto)
        {
            _webAnalyticTracker.RegisterRamUsageReportEvent(ramUsageStatInfoDto);
        }

        public void RegisterPopupLaunch(BrariVan.Toolbar.WebBrowsers.Contracts.Analytic.AppLaunchEventDto appLaunchEventDto)
        {
            _webAnalyticTracker.RegisterPopupLaunch(appLaunchEventDto);
        }

        public void RegisterPopupClosed(BrariVan.Toolbar.WebBrowsers.Contracts.Analytic.AppClosedEventDto appClosedEventDto)
        {
            _webAnalyticTracker.RegisterPopupClosed(appClosedEventDto);
        }

        public void ChangeTitle(int browserId, string title)
        {
            ApplyAction(browserId,
                browser => browser.OnChangeTitle(title),
                nameof(IWebBrowserServiceCallback.ChangeTitle));
        }

        public void Resize(int browserId, int width, int height)
        {
            ApplyAction(browserId,
                browser => browser.OnResize(width, height),
                nameof(IWebBrowserServiceCallback.Resize));
        }
        
        public void ConnectivityChecked(int browserId, ConnectivityCheckResultDto connectivityCheckResult)
        {
            ApplyAction(browserId,
                browser => browser.OnConnectivityChecked(connectivityCheckResult),
                nameof(IWebBrowserServiceCallback.ConnectivityChecked));
        }

        public void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction)
        {
            // Uses the enum value's text as the name in log lines, so each kind of window action
            // shows up separately in the log.
            ApplyAction(browserId, browser => { browser.OnWindowAction(windowAction); },
                windowAction.ToString());
        }
        
        public void Close(int browserId)
        {
            ApplyAction(browserId,
                browser => browser.OnClosed(),
                nameof(IWebBrowserServiceCallback.Close));
        }
        
        /// <summary>
        /// Not postponed: if the browser id is not cached yet, this returns false at once. It does
        /// not wait for embedding, unlike the action paths.
        /// </summary>
        public bool TryShowDialog(int browserId, WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            Log.InfoFormat("ShowDialog browserId={0}, {1}", browserId, dialogDescriptor);
            IWebBrowserEventsConsumer browser;
            lock (_webBrowserCache)
            {
                if (!_webBrowserCache.TryGetValue(browserId, out browser))
                    return false;
            }
            // Called outside the lock, so a dialog call that blocks does not hold up other threads
            // that need the cache lock.
            return browser.TryShowDialog(dialogDescriptor);
        }

        public void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
        {

            ApplyAction(browserId,
                browser => browser.OnChangeFlashing(windowFlashingDescriptor),
                nameof(IWebBrowserServiceCallback.ChangeFlashing));
        }

        public bool TryCreateMenuItem(int browserId, WebBrowserMenuItemCreateMessageDto itemDescriptor)
        {
            Log.InfoFormat("TryCreateMenuItem browserId={0}, {1}", browserId, itemDescriptor);
            // Serialized: the action goes into the browser's FIFO queue and runs later on that
            // browser's consumer task. This can happen even before the browser exists.
            ApplyAction(browserId,
                browser => browser.TryCreateMenuItem(itemDescriptor),
                nameof(IWebBrowserServiceCallback.TryCreateMenuItem),
                serialized: true);
            // True only means the item was queued. The consumer's own TryCreateMenuItem result is
            // discarded, and a queue that has already completed just logs a warning.
            return true;
        }

        public bool TryRemoveMenuItems(int browserId, WebBrowserMenuItemKeyMessageDto[] items)
        {
            // Reads items.Length before queueing, so a null array throws here and nothing is
            // queued.
            Log.InfoFormat("TryRemoveMenuItems browserId={0}, {1}", browserId, items.Length);
            ApplyAction(browserId,
                browser => browser.TryRemoveMenuItems(items),
                nameof(IWebBrowserServiceCallback.TryRemoveMenuItems),
                serialized: true);
            return true;
        }

        public void ReloadApp(int browserId)
        {
            ApplyAction(browserId,
                browser => browser.OnReloadApp(),
                nameof(IWebBrowserServiceCallback.ReloadApp));
        }

        public void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatusChangedDescription)
        {
            ApplyAction(browserId,
                browser => browser.OnLoadStatusChanged(loadStatusChangedDescription),
                nameof(IWebBrowserServiceCallback.LoadStatusChanged));
        }

        public void SetZoomScale(int browserId, int scale)
        {
            ApplyAction(browserId,
                browser => browser.OnSetZoom(scale),
                nameof(IWebBrowserServiceCallback.SetZoomScale));
        }

        public void OpenSupportContacts(int browserId)
        {
            Log.Info($"{nameof(OpenSupportContacts)} Support contacts requested by: {browserId}");

            _supportService.OpenContactDetailsAsync().IgnoreAwait(Log, "Failed to open contact details");
        }

        /// <summary>
        /// Returns null when the key does not resolve to an IWebApp; otherwise it builds the popup
        /// details from the app's settings.
        /// </summary>
        public WebAppDetailsForPopupDto GetWebAppDetailsForPopup(string appKey, string appConfig)
        {
            Log.Info("GetWebAppDetailsForPopup: appKey=" + appKey + ", appConfig=" + appConfig);
            var webApp = _appsCache.GetAppOrNull<IWebApp>(appKey);
            if (webApp == null)
            {
                Log.Info("No available web application with " + appKey + " have been found");
                return null;
            }
            // A non-empty appConfig picks that named location; otherwise the default location is
            // used. Either may be missing, which leaves url null.
            var url = !string.IsNullOrEmpty(appConfig)
                ? webApp.GetLocation(appConfig)?.Url
                : webApp.DefaultLocation?.Url;

            // Unless the app opts out, the URL is passed through the appender before it is
            // returned.
            if (!webApp.WebAppDetails.OmitAppmarketUrlParameter)
            {
                url = _appMarketParameterAppender.Handle(url);
            }

            Log.Info("Creating WebAppDetailsForPopupDto with " + url + " url for " + appConfig + " location");

            // The maximized flag is true only when the initial window state is Maximized; every
            // other state gives false.
            return new WebAppDetailsForPopupDto(webApp.AppKey,
                url,
                webApp.DisplayName,
                webApp.WebAppDetails.Width,
                webApp.WebAppDetails.Height,
                webApp.WebAppDetails.InitialWindowState == DataAccess.AppInitialWindowState.Maximized,
                webApp.ImageData);
        }

        public string GetMagnetoWebHostAddress()
        {
            return _magnetoWebHostAddresses.GetMagnetoHostAddress();
        }

        public int GetPopupBrowserId()
        {
            // Atomic across threads and instances. The first call returns -1, the next -2 and so
            // on, so these ids never collide with non-negative ids.
            return Interlocked.Decrement(ref _popupBrowserCounter);
        }

        public IAsyncResult BeginPerformAppTagsOperationAsync(int browserId, AppTagsOperation appTagsOperation, AsyncCallback callback, object asyncState)
        {
            // ApplyFunction gives a task, and ToApm adapts it to the Begin/End pair, carrying the
            // callback and state. The matching End method reads the AppTags result from the same
            // IAsyncResult.
            return ApplyFunction(browserId,
                browser => browser.InvokeAppTagsOperation(appTagsOperation),
                nameof(BeginPerformAppTagsOperationAsync)).ToApm(callback, asyncState);
        }

        public AppTags EndPerformAppTagsOperationAsync(IAsyncResult asyncResult)
        {
            return asyncResult.EndAsyncResultTask<AppTags>("Error on performing tags operation");
        }

        public IAsyncResult BeginPerformPreferencesOperationAsync(int browserId, PreferencesOperation preferencesOperation, AsyncCallback callback, object asyncState)
        {
            return PerformPreferencesOperation(browserId, preferencesOperation)
                .ToApm(callback, asyncState);
        }

        /// <summary>
        /// Wraps the preferences result in a Preferences object once both layers of the task have
        /// finished.
        /// </summary>
        private async Task<Preferences> PerformPreferencesOperation(int browserId,
            PreferencesOperation preferencesOperation)
        {
            // ApplyFunction returns a task of the task that InvokePreferencesOperation returns.
            // The first await gets the inner task, once the browser is available. The second await
            // gets its result.
            return new Preferences(await await ApplyFunction(browserId,
                browser => browser.InvokePreferencesOperation(preferencesOperation),
                nameof(BeginPerformPreferencesOperationAsync)));
        }

        public Preferences EndPerformPreferencesOperationAsync(IAsyncResult asyncResult)
        {
            return asyncResult.EndAsyncResultTask<Preferences>("Error on performing preferences operation");
        }

        public IAsyncResult BeginGetLaunchAppDetailsAsync(int browserId, AsyncCallback callback, object asyncState)
        {
            return ApplyFunction(browserId,
                browser => browser.GetLaunchAppDetails(),
                nameof(BeginGetLaunchAppDetailsAsync)).ToApm(callback, asyncState);
        }

        public LaunchDetailsDto EndGetLaunchAppDetailsAsync(IAsyncResult asyncResult)
        {
            return asyncResult.EndAsyncResultTask<LaunchDetailsDto>("Error on performing getLaunchDetails");
        }

        /// <summary>
        /// If the browser is already cached, the function runs at once on the caller's thread and
        /// its result is wrapped in a completed task. This path does not wait for Embedded, unlike
        /// ApplyNonSerializedAction. If the browser is not cached, a completion source is stored
        /// for the id, and the returned task runs the function in a continuation once
        /// OnBrowserAdded supplies the browser.
        /// </summary>
        private Task<TResult> ApplyFunction<TResult>(int browserId, Func<IWebBrowserEventsConsumer, TResult> function,
            string functionName)
        {
            try
            {
                IWebBrowserEventsConsumer addedWebBrowser;
                // The same lock as OnBrowserAdded and OnBrowserRemoved. This stops a browser from
                // being added between the cache check and storing the completion source, which
                // would leave the source never completed.
                lock (_webBrowserCache)
                {
                    if (!_webBrowserCache.TryGetValue(browserId, out addedWebBrowser))
                    {
                        Log.InfoFormat("Postpone applying function {0} for browserId={1}", functionName, browserId);

                        if (!_browserIdToPostponedFunctionsMap.TryGetValue(browserId, out var postponedFunctions))
                        {
                            postponedFunctions = new List<TaskCompletionSource<IWebBrowserEventsConsumer>>();
                            _browserIdToPostponedFunctionsMap.Add(browserId, postponedFunctions);
                        }

                        var taskCompletionSource = new TaskCompletionSource<IWebBrowserEventsConsumer>();

                        postponedFunctions.Add(taskCompletionSource);

                        // The function runs when the source completes, not on this thread. Any
                        // exception it throws faults the returned task instead of reaching the
                        // catch below.
                        return taskCompletionSource.Task.ContinueWith(webBrowserTask =>
                        {
                            // If OnBrowserRemoved cancelled the source, reading Result throws, so
                            // the returned task ends faulted rather than cancelled.
                            var addedBrowser = webBrowserTask.Result;

                            return function(addedBrowser);
                        });
                    }
                }

                Log.InfoFormat("Immediate applying function {0} for browserId={1}", functionName, browserId);

                // An exception from an immediate call is thrown from here, logged and rethrown, so
                // the Begin method throws instead of returning a faulted task.
                return Task.FromResult(function(addedWebBrowser));
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while applying function {0} for browserId={1}", ex, functionName, browserId);
                throw;
            }
        }

        /// <summary>
        /// Serialized actions go to the browser's FIFO queue and its consumer task. All others
        /// either run at once or wait in the postponed list until the browser is embedded.
        /// </summary>
        private void ApplyAction(int browserId, Action<IWebBrowserEventsConsumer> action, string actionName,
            bool serialized = false)
        {
            if (serialized) ApplySerializedAction(browserId, action, actionName);
            else ApplyNonSerializedAction(browserId, action, actionName);
        }

        /// <summary>
        /// Only enqueues; it never runs the action itself. The queue is created on demand, so
        /// actions can build up before the browser is added, and OnBrowserAdded picks up the same
        /// queue instance.
        /// </summary>
        private void ApplySerializedAction(int browserId, Action<IWebBrowserEventsConsumer> action,
            string actionName)
        {
            Log.InfoFormat("Adding action {0} to queue for browserId={1}", actionName, browserId);
            BlockingCollection<Action<IWebBrowserEventsConsumer>> serializedActionQueue;
            lock (_browserIdToSerializedActionsMapAccess)
            {
                // Nothing here checks for a null map, so this lookup assumes Dispose has not yet
                // run.
                if (!_browserIdToSerializedActionsMap.TryGetValue(browserId, out serializedActionQueue))
                {
                    serializedActionQueue = new BlockingCollection<Action<IWebBrowserEventsConsumer>>();
                    _browserIdToSerializedActionsMap.Add(browserId, serializedActionQueue);
                }
            }

            try
            {
                // Add is called outside the lock; the BlockingCollection is itself thread-safe.
                serializedActionQueue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // Add throws InvalidOperationException once CompleteAdding has been called, by
                // browser removal or Dispose; the action is then dropped with a warning.
                Log.WarnFormat(
                    "Adding action {0} to queue for browserId={1} when adding was already completed", actionName, browserId);
            }
        }

        /// <summary>
        /// Runs the action at once only when the browser is cached, its Embedded task has
        /// completed, and nothing is already held for that id. Otherwise it appends to the
        /// postponed list.
        /// </summary>
        private void ApplyNonSerializedAction(int browserId, Action<IWebBrowserEventsConsumer> action,
            string actionName)
        {
            try
            {
                IWebBrowserEventsConsumer addedWebBrowser;
                lock (_webBrowserCache)
                {
                    // The third test keeps order: once one action for an id is held, later ones
                    // are held too and are not run ahead of it. For example, a title change held
                    // before embedding stops a later resize from running before the title change
                    // is replayed.
                    if (!_webBrowserCache.TryGetValue(browserId, out addedWebBrowser)
                        || !addedWebBrowser.Embedded.IsCompleted
                        || _browserIdToPostponedActionsMap.ContainsKey(browserId))
                    {
                        Log.InfoFormat("Postpone applying action {0} for browserId={1}", actionName, browserId);

                        if (!_browserIdToPostponedActionsMap.TryGetValue(browserId, out var postponedMisEvents))
                        {
                            postponedMisEvents = new List<Action<IWebBrowserEventsConsumer>>();

                            _browserIdToPostponedActionsMap.Add(browserId, postponedMisEvents);
                        }

                        postponedMisEvents.Add(action);

                        return;
                    }
                }

                Log.InfoFormat("Immediate applying action {0} for browserId={1}", actionName, browserId);

                // Runs on the caller's thread outside the lock. An exception is logged and
                // rethrown to the service call.
                action(addedWebBrowser);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while applying  action {0} for browserId={1}", ex, actionName, browserId);
                throw;
            }
        }

        public void SetBadge(int browserId, BrowserBadgeDto badge)
        {
            ApplyAction(browserId,
                browser => browser.OnSetBadge(badge),
                nameof(IWebBrowserServiceCallback.SetBadge));
        }
        public void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor)
        {
            ApplyAction(browserId,
                browser => browser.OnSetTabStatusColor(tabStatusColor),
                nameof(IWebBrowserServiceCallback.SetTabStatusColor));
        }

        public IAsyncResult BeginGetBadgeAsync(int browserId, AsyncCallback callback, object asyncState)
        {
            return ApplyFunction(browserId,
                browser => browser.GetBadge(),
                nameof(BeginGetBadgeAsync)).ToApm(callback, asyncState);
        }

        public BrowserBadgeDto EndGetBadgeAsync(IAsyncResult asyncResult)
        {
            return asyncResult.EndAsyncResultTask<BrowserBadgeDto>("Error on performing getBadge");
        }

        /// <summary>
        /// Postponed work does not run when the browser is added; it waits for the browser's
        /// Embedded task to end.
        /// </summary>
        private void OnBrowserAdded(int id, IWebBrowserEventsConsumer webBrowser)
        {
            Log.Info($"Browser {id}-{GetHashCode()} added, waiting for embedding to process postponed actions");

            // The continuation does four things in order. It takes the held actions and functions
            // out of the maps, runs the actions in order, and completes the functions. Then it
            // starts a consumer task that drains the browser's serialized queue.
            webBrowser.Embedded.ContinueWith(embeddedTask =>
            {
                Log.InfoFormat("Browser {0} embedded, processing postponed actions", id);

                // Rethrows if embedding faulted or was cancelled. The held work then stays in the
                // maps until the browser is removed, and the OnlyOnFaulted continuation below logs
                // the failure.
                embeddedTask.Wait();

                List<Action<IWebBrowserEventsConsumer>> postponedActions;
                List<TaskCompletionSource<IWebBrowserEventsConsumer>> postponedFunctions;
                // Entries are taken and removed under the lock but run after it is released, so
                // actions that call back into this handler do not run while the lock is held.
                lock (_webBrowserCache)
                {
                    _browserIdToPostponedActionsMap.TryGetValue(id, out postponedActions);
                    _browserIdToPostponedActionsMap.Remove(id);

                    _browserIdToPostponedFunctionsMap.TryGetValue(id, out postponedFunctions);
                    _browserIdToPostponedFunctionsMap.Remove(id);
                }

                // If an action throws, the rest of the list, the function completion and the queue
                // consumer below are all skipped, and the fault is logged by the outer
                // continuation.
                postponedActions?.ForEach(action => action.Invoke(webBrowser));
                // TrySetResult lets each waiting ApplyFunction continuation run its function
                // against this browser.
                postponedFunctions?.ForEach(function => function.TrySetResult(webBrowser));

                BlockingCollection<Action<IWebBrowserEventsConsumer>> serializedActionQueue;
                lock (_browserIdToSerializedActionsMapAccess)
                {
                    // Reuses a queue that ApplySerializedAction may already have filled, so
                    // actions sent before the browser was added are still run first, in order.
                    if (!_browserIdToSerializedActionsMap.TryGetValue(id, out serializedActionQueue))
                    {
                        serializedActionQueue = new BlockingCollection<Action<IWebBrowserEventsConsumer>>();
                        _browserIdToSerializedActionsMap.Add(id, serializedActionQueue);
                    }
                }

                // One consumer per browser takes its actions one at a time, so serialized actions
                // for a browser never overlap.
                var serializedActionsConsumer = Task.Run(() =>
                {
                    // IsCompleted becomes true only after CompleteAdding has been called and the
                    // queue is empty, so actions already queued still run before the loop ends.
                    while (!serializedActionQueue.IsCompleted)
                    {
                        try
                        {
                            // Take blocks this pool thread until an item arrives. Once adding is
                            // complete and the queue is empty, it throws
                            // InvalidOperationException, which is ignored so that the loop
                            // condition can end the task.
                            var action = serializedActionQueue.Take();
                            action(webBrowser);
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        catch (Exception ex)
                        {
                            // A failing action is logged and the loop goes on, so one bad action
                            // does not stop later ones for the same browser.
                            Log.Error($"Failed to apply serialized action for browserId={id}", ex);
                        }
                    }
                });

                _serializedActionsConsumers.TryAdd(id, serializedActionsConsumer);

            }).ContinueWith(task =>
            {
                // Faults after Dispose are expected, for example because the queue map has been
                // set to null, so they are not logged.
                if (!_disposed)
                {
                    Log.Error("Failed to handle browser adding", task.Exception);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Pending work for this id is ended and its queue is closed. The consumer task is not
        /// awaited; it drains what is already queued and then exits.
        /// </summary>
        private void OnBrowserRemoved(int id)
        {
            Log.InfoFormat("Browser {0} removed", id);

            List<TaskCompletionSource<IWebBrowserEventsConsumer>> postponedFunctions;
            lock (_webBrowserCache)
            {
                // Postponed actions for a removed browser are dropped without running; its
                // serialized queue is removed and completed below.
                _browserIdToPostponedActionsMap.Remove(id);

                _browserIdToPostponedFunctionsMap.TryGetValue(id, out postponedFunctions);
                _browserIdToPostponedFunctionsMap.Remove(id);
            }

            // Cancelling each source makes the matching ApplyFunction tasks fault, so Begin/End
            // callers get an error instead of waiting forever.
            postponedFunctions?.ForEach(source => source.TrySetCanceled());

            BlockingCollection<Action<IWebBrowserEventsConsumer>> serializedActionQueue = null;
            lock (_browserIdToSerializedActionsMapAccess)
            {
                // The null check covers a remove event that arrives after Dispose has cleared the
                // map.
                if (_browserIdToSerializedActionsMap != null &&
                    _browserIdToSerializedActionsMap.TryGetValue(id, out serializedActionQueue))
                {
                    _browserIdToSerializedActionsMap.Remove(id);
                }
            }
            // Closes the queue outside the lock. Later ApplySerializedAction calls for this id
            // create a fresh queue, which has no consumer until the id is added again.
            serializedActionQueue?.CompleteAdding();
            // Only forgets the task; it does not wait for it or stop it.
            _serializedActionsConsumers.TryRemove(id, out _);
        }

        #region Download API

        /// <summary>
        /// The download callbacks log and then forward to the download manager. DownloadStarted
        /// passes back whatever string the manager returns.
        /// </summary>
        public string DownloadStarted(int browserId, uint downloadId, DownloadInfoDto downloadInfoDto)
        {
            Log.InfoFormat("Download {0} started", downloadId);

            return _toolbarDownloadManager.DownloadStarted(browserId, downloadId, downloadInfoDto);
        }

        public void DownloadUpdated(int browserId, uint downloadId, int? percentComplete)
        {
            Log.InfoFormat("Download {0} updated {1}%", downloadId, percentComplete);

            _toolbarDownloadManager.DownloadUpdated(browserId, downloadId, percentComplete);
        }

        public void DownloadComplete(int browserId, uint downloadId)
        {
            Log.InfoFormat("Download {0} complete", downloadId);

            _toolbarDownloadManager.DownloadComplete(browserId, downloadId);
        }

        public void DownloadCanceled(int browserId, uint downloadId)
        {
            Log.InfoFormat("Download {0} canceled", downloadId);

            _toolbarDownloadManager.DownloadCanceled(browserId, downloadId);
        }

        public void DownloadFailed(int browserId, uint downloadId)
        {
            Log.InfoFormat("Download {0} failed", downloadId);

            _toolbarDownloadManager.DownloadFailed(browserId, downloadId);
        }

        #endregion

        /// <summary>
        /// Sets the flag first, so faults from continuations still in flight are no longer logged.
        /// It then detaches from the cache events and closes every serialized queue.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            _webBrowserCache.BrowserAdded -= OnBrowserAdded;
            _webBrowserCache.BrowserRemoved -= OnBrowserRemoved;

            BlockingCollection<Action<IWebBrowserEventsConsumer>>[] serializedActionQueues;
            lock (_browserIdToSerializedActionsMapAccess)
            {
                // Takes a copy of the queues under the lock, then sets the map to null. Later
                // per-id queue lookups in OnBrowserRemoved see null and skip, and CompleteAdding
                // runs outside the lock.
                serializedActionQueues = _browserIdToSerializedActionsMap.Values.ToArray();
                _browserIdToSerializedActionsMap.Clear();
                _browserIdToSerializedActionsMap = null;
            }

            foreach (var serializedActionQueue in serializedActionQueues)
            {
                try
                {
                    // Each queue is closed on its own, so a failure on one is only a warning and
                    // the rest are still closed.
                    serializedActionQueue.CompleteAdding();
                }
                catch (Exception ex)
                {
                    Log.Warn("Error on completing serialized actions queue", ex);
                }
            }

            // Consumer tasks are not awaited; each one ends by itself once its closed queue is
            // empty.
            _serializedActionsConsumers.Clear();
        }
    }
}
