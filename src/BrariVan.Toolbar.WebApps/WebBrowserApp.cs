/*
 * Wraps one running web-app browser for the toolbar and lets it survive being replaced: the
 * constructor works out the part of the launch URL that follows the app location's URL, then
 * attaches the first browser through SetWebBrowser. SetWebBrowser is the single place where a
 * browser is swapped in or out. It detaches every handler from the old browser, force-closes it,
 * then wires the new one so its size, title, flashing, badge, tab colour and load status flow into
 * the ReplayEvent fields behind the public events. Session expiry and reload drop the browser
 * (null), and session restore and reload build a fresh one through the host cache from the current
 * app location plus that suffix. The browser reference, the dialog, menu and layout handlers and
 * the process id are shared across threads under one lock. Closed is raised through a OneShotEvent
 * when the browser itself reports closing.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Events;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// BrowserAppId is taken once from the first browser's Id and never changes, so it keeps naming
    /// this app after the browser has been replaced and BrowserId has moved on.
    /// </summary>
    internal sealed class WebBrowserApp : IWebBrowserApp
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserApp>();
        private readonly IWebBrowserHostCache _webBrowserHostCache;
        private readonly IAppsCache _appsCache;
        private readonly WebBrowserAppProperties _properties;
        /// <summary>
        /// The factory is invoked on each Reauthenticate call rather than once, so every
        /// reauthentication obtains its service at that moment.
        /// </summary>
        private readonly Func<IWebAppReauthenticationService> _webAppReauthenticationServiceFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IBespokeMISServiceClient _misServiceClient;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IWebBrowserAppSettingProvider _webBrowserAppSettingProvider;
        private readonly IAppTaggingService _appTaggingService;
        private readonly IPreferencesManager _preferencesManager;
        /// <summary>
        /// May be null; AppLaunchDetailsRequest reads it with null-conditional access, so the
        /// referrer fields come back null instead of throwing.
        /// </summary>
        private readonly AppLaunchContext _launchContext;

        /// <summary>
        /// Guards _webBrowser, _processId and the three handler fields; event wiring and browser
        /// calls run outside the lock on a local copy.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Null after session expiry, after the browser closes and for the span of a reload between
        /// SetWebBrowser(null) and LoadBrowser.
        /// </summary>
        private IWebBrowser _webBrowser;
        /// <summary>
        /// Kept so that SetWebBrowser can hand the same dialog handler to every browser created
        /// later, not only the current one.
        /// </summary>
        private IWebBrowserDialogHandler _browserDialogHandler;
        private IWebBrowserLayoutHandler _layoutHandler;
        private int? _processId;
        /// <summary>
        /// Starts as the launch URL, is overwritten with the rebuilt URL on each LoadBrowser, and
        /// is the baseline OnUpdatedApp compares against.
        /// </summary>
        private string _browserUrl;
        /// <summary>
        /// Null when the launch URL does not start with the app location's URL; that null switches
        /// off URL rebuilding in GetWebBrowserProperties.
        /// </summary>
        private readonly string _browserUrlSuffix;
        /// <summary>
        /// Holds the MIS and analytic stream subscriptions of the current browser only; a new set
        /// is created per attached browser and disposed when it is replaced.
        /// </summary>
        private CompositeDisposable _subscriptions;
        private IWebBrowserApplicationMenuHandler _browserMenuHandler;

        /// <summary>
        /// The no-op initial handlers keep these delegates non-null, which is why
        /// OnWindowActionRequested and SetWebBrowser invoke them without a null check.
        /// </summary>
        public event Action<WebBrowserWindowAction> WindowActionRequested = windowAction => { };
        public event Action<IntPtr> BrowserWindowChanged = x => { };
        /// <summary>
        /// Has no default handler, so OnGetBadgeRequest uses ?.Invoke and yields a null badge when
        /// nobody has subscribed.
        /// </summary>
        public event Func<BrowserBadgeDto> BadgeRequested;

        /// <summary>
        /// Backs Closed; OnBrowserClosed logs at debug level when TryFire returns false.
        /// </summary>
        private readonly OneShotEvent _closed = new OneShotEvent();

        public event Action Closed
        {
            add { _closed.Fired += value; }
            remove { _closed.Fired -= value; }
        }

        private readonly ReplayEvent<WebBrowserLoadStatusChangedDto> _loadStatusChanged =
            new ReplayEvent<WebBrowserLoadStatusChangedDto>();

        public event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged
        {
            add { _loadStatusChanged.ValueChanged += value; }
            remove { _loadStatusChanged.ValueChanged -= value; }
        }

        private readonly ReplayEvent<string> _titleChanged = new ReplayEvent<string>();

        public event Action<string> TitleChanged
        {
            add { _titleChanged.ValueChanged += value; }
            remove { _titleChanged.ValueChanged -= value; }
        }

        private readonly ReplayEvent<BrowserSize> _sizeChanged = new ReplayEvent<BrowserSize>();

        public event Action<BrowserSize> SizeChanged
        {
            add { _sizeChanged.ValueChanged += value; }
            remove { _sizeChanged.ValueChanged -= value; }
        }

        private readonly ReplayEvent<WebBrowserWindowFlashingDescriptorDto> _flashingChanged =
            new ReplayEvent<WebBrowserWindowFlashingDescriptorDto>();

        public event Action<WebBrowserWindowFlashingDescriptorDto> WindowFlashingChanged
        {
            add { _flashingChanged.ValueChanged += value; }
            remove { _flashingChanged.ValueChanged -= value; }
        }

        private readonly ReplayEvent<BrowserBadgeDto> _badgeChanged = new ReplayEvent<BrowserBadgeDto>();

        public event Action<BrowserBadgeDto> BadgeChanged
        {
            add { _badgeChanged.ValueChanged += value; }
            remove { _badgeChanged.ValueChanged -= value; }
        }

        private readonly ReplayEvent<TabStatusColor> _tabStatusColorChanged = new ReplayEvent<TabStatusColor>();

        public event Action<TabStatusColor> TabStatusColorChanged
        {
            add { _tabStatusColorChanged.ValueChanged += value; }
            remove { _tabStatusColorChanged.ValueChanged -= value; }
        }

        /// <summary>
        /// The webBrowser argument must be non-null because its Id is read before SetWebBrowser
        /// runs.
        /// </summary>
        public WebBrowserApp(
            IAppsCache appsCache,
            IWebBrowser webBrowser,
            WebBrowserAppProperties properties,
            Func<IWebAppReauthenticationService> webAppReauthenticationServiceFactory,
            IToolbarContext toolbarContext,
            IWebBrowserHostCache webBrowserHostCache,
            IBespokeMISServiceClient misServiceClient,
            IWebBrowserAppSettingProvider webBrowserAppSettingProvider,
            IAppTaggingService appTaggingService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            AppLaunchContext launchContext,
            IPreferencesManager preferencesManager)
        {
            BrowserAppId = webBrowser.Id;
            _appsCache = appsCache;
            _properties = properties;
            _webAppReauthenticationServiceFactory = webAppReauthenticationServiceFactory;
            _toolbarContext = toolbarContext;
            _webBrowserHostCache = webBrowserHostCache;
            _misServiceClient = misServiceClient;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _webBrowserAppSettingProvider = webBrowserAppSettingProvider;
            _appTaggingService = appTaggingService;
            _launchContext = launchContext;
            _preferencesManager = preferencesManager;

            _browserUrl = properties.Url;
            // Computed before SetWebBrowser and never recomputed, so it always refers to the
            // original launch URL.
            _browserUrlSuffix = GetBrowserUrlSuffix(appsCache, properties);

            // On this first call the previous browser is null, so only the attach half of
            // SetWebBrowser runs.
            SetWebBrowser(webBrowser);
        }

        /// <summary>
        /// Swaps the field under the lock and does the detach, close and attach work outside it, so
        /// handlers and browser calls never run while the lock is held.
        /// </summary>
        private void SetWebBrowser(IWebBrowser webBrowser)
        {
            IWebBrowser currentWebBrowser;
            lock (_lockObject)
            {
                currentWebBrowser = _webBrowser;
                _webBrowser = webBrowser;
            }

            // This unsubscribe list must mirror the subscribe list below exactly; an event added
            // to one but not the other would keep a closed browser pointing at this app.
            if (currentWebBrowser != null)
            {
                currentWebBrowser.WindowActionRequested -= OnWindowActionRequested;
                currentWebBrowser.ChangeSize -= _sizeChanged.SetValue;
                currentWebBrowser.ChangeTitle -= _titleChanged.SetValue;
                currentWebBrowser.ChangeFlashing -= _flashingChanged.SetValue;
                currentWebBrowser.SetBadgeRequest -= _badgeChanged.SetValue;
                currentWebBrowser.SetTabStatusColorRequest -= _tabStatusColorChanged.SetValue;
                currentWebBrowser.Closed -= OnBrowserClosed;
                currentWebBrowser.ReloadApp -= OnReloadApp;
                currentWebBrowser.ZoomScaleUpdated -= OnZoomScaleUpdated;
                currentWebBrowser.AppTagsOperationRequest -= AppTagsOperationRequest;
                currentWebBrowser.PreferencesOperationRequest -= PreferencesOperationRequest;
                currentWebBrowser.LaunchAppDetailsRequest -= AppLaunchDetailsRequest;
                currentWebBrowser.GetBadgeRequest -= OnGetBadgeRequest;
                currentWebBrowser.LoadStatusChanged -= OnLoadStatusChanged;
                // The apps-cache subscription exists only while a browser is attached, so removing
                // it here keeps at most one OnUpdatedApp registration alive.
                _appsCache.UpdatedApp -= OnUpdatedApp;

                // Not null here, because _subscriptions is created every time a non-null browser
                // is attached and only a previously attached browser reaches this branch.
                _subscriptions.Dispose();

                // The old browser is closed only after its Closed handler was removed, so
                // replacing it (reload, session expiry) does not run OnBrowserClosed or fire this
                // app's Closed event.
                currentWebBrowser.ForceClose();
            }

            if (webBrowser != null)
            {
                // Handlers stored earlier through SetDialogHandler and SetMenuHandler are
                // reapplied so a recreated browser behaves like the one it replaces; the layout
                // handler is not given to the browser.
                if (_browserDialogHandler != null)
                {
                    webBrowser.SetDialogHandler(_browserDialogHandler);
                }

                if (_browserMenuHandler != null)
                {
                    webBrowser.SetMenuHandler(_browserMenuHandler);
                }

                webBrowser.WindowActionRequested += OnWindowActionRequested;
                webBrowser.ChangeSize += _sizeChanged.SetValue;
                webBrowser.ChangeTitle += _titleChanged.SetValue;
                webBrowser.ChangeFlashing += _flashingChanged.SetValue;
                webBrowser.SetBadgeRequest += _badgeChanged.SetValue;
                webBrowser.SetTabStatusColorRequest += _tabStatusColorChanged.SetValue;
                webBrowser.Closed += OnBrowserClosed;
                webBrowser.ReloadApp += OnReloadApp;
                webBrowser.ZoomScaleUpdated += OnZoomScaleUpdated;
                webBrowser.AppTagsOperationRequest += AppTagsOperationRequest;
                webBrowser.PreferencesOperationRequest += PreferencesOperationRequest;
                webBrowser.LaunchAppDetailsRequest += AppLaunchDetailsRequest;
                webBrowser.GetBadgeRequest += OnGetBadgeRequest;
                webBrowser.LoadStatusChanged += OnLoadStatusChanged;

                // Embed is called only after every handler is attached, so anything it raises
                // already reaches this app.
                webBrowser.Embed();

                _appsCache.UpdatedApp += OnUpdatedApp;

                _subscriptions = new CompositeDisposable();
                _subscriptions.Add(webBrowser.RegisteredMisEvents.Subscribe(RegisterMisEvent));
                _subscriptions.Add(webBrowser.RegisteredAnalyticEvents.Subscribe(RegisterAnalyticEvent));
            }

            // Runs for null as well, which clears ProcessId while no browser is attached.
            SetProcessId(webBrowser);

            // With no browser this reports IntPtr.Zero, because BrowserHwnd falls back to zero.
            BrowserWindowChanged(BrowserHwnd);
        }

        private BrowserBadgeDto OnGetBadgeRequest()
        {
            return BadgeRequested?.Invoke();
        }

        /// <summary>
        /// Answers the page's request for launch details by combining the optional referrer data
        /// from the launch context with this app's identity properties.
        /// </summary>
        private LaunchDetailsDto AppLaunchDetailsRequest()
        {
            return new LaunchDetailsDto(
                _launchContext?.Referrer.ToString(),
                _launchContext?.ReferrerAppKey,
                _launchContext?.BackwardCompatibleReferrerAppKey,
                _properties.AppKey,
                _properties.AppName,
                _properties.AppInstanceId,
                _properties.LocationName);
        }

        /// <summary>
        /// The status is stored before any failure reporting, so subscribers see failed loads too;
        /// only unsuccessful loads publish a feature-failure event carrying the DTO's string form.
        /// </summary>
        private void OnLoadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusChangedDto)
        {
            _loadStatusChanged.SetValue(loadStatusChangedDto);

            if (!loadStatusChangedDto.Successfully)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Apps,
                        "Show Placeholder",
                        "Load Error",
                        loadStatusChangedDto.ToString()));
            }

            Log.Info($"Browser app {BrowserAppId} load status changed. Is success:{loadStatusChangedDto.Successfully}");
        }

        /// <summary>
        /// Copies the event arguments and then sets "details" and "appKey", overwriting any
        /// same-named keys from the page. For example, engine type X with version alias Y gives
        /// details "X:Y"; the incoming dictionary itself is not modified.
        /// </summary>
        private void RegisterMisEvent(WebBrowserMisEventDto eventData)
        {
            string browserEngine = this._properties.BrowserEngine.Type + ":" + this._properties.BrowserEngine.VersionAlias;
            var misArgs = new System.Collections.Generic.Dictionary<string, string>(eventData.Args)
            {
                ["details"] = browserEngine,
                ["appKey"] = this._properties.AppKey
            };
            _misServiceClient.RegisterEvent(_properties.AppKey, eventData.Type, misArgs);
        }

        private void RegisterAnalyticEvent(string analyticEvent)
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(analyticEvent);
        }

        /// <summary>
        /// Resolves the owning process from the browser window handle; if the native call throws,
        /// the error is logged and ProcessId keeps its previous value.
        /// </summary>
        private void SetProcessId(IWebBrowser webBrowser)
        {
            if (webBrowser == null)
            {
                ProcessId = null;
            }
            else
            {
                try
                {
                    int processId;
                    WindowsAPI.GetWindowThreadProcessId(webBrowser.Hwnd, out processId);
                    ProcessId = processId;
                }
                catch (Exception e)
                {
                    Log.Error("Exception while retrieving process id", e);
                }
            }
        }

        /// <summary>
        /// Every reader takes a single snapshot through this getter and works on that local, so a
        /// concurrent swap cannot change the instance halfway through a call.
        /// </summary>
        private IWebBrowser WebBrowser
        {
            get
            {
                lock (_lockObject)
                {
                    return _webBrowser;
                }
            }
        }

        public string AppKey => _properties.AppKey;
        public int BrowserAppId { get; }

        /// <summary>
        /// Both values become IntPtr.Zero and null respectively while no browser is attached.
        /// </summary>
        public IntPtr BrowserHwnd => WebBrowser?.Hwnd ?? IntPtr.Zero;
        public int? BrowserId => WebBrowser?.Id;

        public int? ProcessId
        {
            get
            {
                lock (_lockObject)
                {
                    return _processId;
                }
            }
            private set
            {
                lock (_lockObject)
                {
                    _processId = value;
                }
            }
        }

        public string BrowserHostAddress => WebBrowser?.HostAddress;

        /// <summary>
        /// With no browser there is nothing to raise Closed, so OnBrowserClosed is called directly;
        /// otherwise the browser's own Closed event, wired to OnBrowserClosed, completes the close.
        /// </summary>
        public async Task ForceClose()
        {
            IWebBrowser webBrowser = WebBrowser;
            if (webBrowser == null)
            {
                OnBrowserClosed();
            }
            else
            {
                await webBrowser.ForceClose();
            }
        }

        /// <summary>
        /// Same pattern as ForceClose, using the browser's normal close path.
        /// </summary>
        public async Task Close()
        {
            IWebBrowser webBrowser = WebBrowser;
            if (webBrowser == null)
            {
                OnBrowserClosed();
            }
            else
            {
                await webBrowser.Close();
            }
        }

        /// <summary>
        /// Runs the action on a snapshot of the browser and silently skips it when none is
        /// attached.
        /// </summary>
        private void WrapWebBrowserCall(Action<IWebBrowser> action)
        {
            IWebBrowser webBrowser = WebBrowser;
            if (webBrowser != null)
            {
                action(webBrowser);
            }
        }

        /// <summary>
        /// Does nothing unless timeout tracking is enabled; the script is fetched from the server
        /// each time and run in the current browser, which is a no-op if the browser is gone.
        /// </summary>
        public async Task Reauthenticate()
        {
            if (!_properties.TrackTimeout)
            {
                return;
            }

            Log.InfoFormat("Browser {0} Reauthenticate", BrowserAppId);
            string reauthenticateScript = await ReauthenticationUtil.GetReauthenticateScript(
                    _webAppReauthenticationServiceFactory(),
                    _toolbarContext.Location.ToolbarServerUri.ToString(),
                    _properties.AppId,
                    _properties.SessionTimeout)
                .ConfigureAwait(false);
            await ExecuteJavaScript(reauthenticateScript);
        }

        /// <summary>
        /// Fire-and-forget; failures are only logged by ExecuteJavaScriptSafe.
        /// </summary>
        public void Refresh()
        {
            ExecuteJavaScriptSafe("window.location.reload();");
        }

        /// <summary>
        /// A missing "?" is added, so "a=1" becomes "?a=1"; null or empty stays empty, which
        /// removes the query string entirely.
        /// </summary>
        public void ChangeQueryString(string queryString)
        {
            if (!string.IsNullOrEmpty(queryString) && !queryString.StartsWith("?"))
            {
                queryString = "?" + queryString;
            }

            Log.Info($"Browser app {BrowserAppId} reloading with new query string '{queryString}'");
            // Escapes backslash first, then quote and line breaks, so the value fits inside the
            // single-quoted JavaScript literal; "it's" becomes "it\'s". Escaping backslash later
            // would double the backslashes just added.
            string escapedQueryString = (queryString ?? string.Empty)
                .Replace("\\", "\\\\")
                .Replace("'", "\\'")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n");
            // Keeps the current path and hash and replaces only the query part; the navigation
            // runs from a timer callback rather than directly inside the executed script.
            string javaScript =
$@"
                    (function() {{
                        setTimeout(function() {{
                            var newUrl = window.location.pathname + '{escapedQueryString}' + window.location.hash;
                            window.location.href = newUrl;
                        }}, 1);
                    }})();
                ";
            ExecuteJavaScriptSafe(javaScript);
        }

        /// <summary>
        /// The handler is stored first so browsers created later receive it, then applied to the
        /// current browser if there is one.
        /// </summary>
        public void SetDialogHandler(IWebBrowserDialogHandler handler)
        {
            lock (_lockObject)
            {
                _browserDialogHandler = handler;
            }

            WrapWebBrowserCall(webBrowser =>
            {
                webBrowser.SetDialogHandler(handler);
            });
        }

        public void SetMenuHandler(IWebBrowserApplicationMenuHandler handler)
        {
            lock (_lockObject)
            {
                _browserMenuHandler = handler;
            }

            WrapWebBrowserCall(webBrowser =>
            {
                webBrowser.SetMenuHandler(handler);
            });
        }

        /// <summary>
        /// Only stored; ReloadApp reads it to save the layout before the browser is rebuilt.
        /// </summary>
        public void SetLayoutHandler(IWebBrowserLayoutHandler handler)
        {
            lock (_lockObject)
            {
                _layoutHandler = handler;
            }
        }

        /// <summary>
        /// Each operation answers with the full resulting tag set of this app instance, not just
        /// the tag that changed; an unknown operation type throws.
        /// </summary>
        private AppTags AppTagsOperationRequest(AppTagsOperation request)
        {
            string appInstanceId = _properties.AppInstanceId;

            System.Collections.Immutable.IImmutableSet<string> result;
            switch (request.OperationType)
            {
                case AppTagsOperationType.Get:
                {
                    result = _appTaggingService.GetAppTags(appInstanceId).Tags;
                    break;
                }
                case AppTagsOperationType.Add:
                {
                    result = _appTaggingService.TryAddTag(request.Tag, appInstanceId).AppTagsInfo.Tags;
                    break;
                }
                case AppTagsOperationType.Remove:
                {
                    result = _appTaggingService.TryRemoveTag(request.Tag, appInstanceId).AppTagsInfo.Tags;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(request.OperationType));
            }

            string[] appTags = result.ToArray();
            return new AppTags(appTags);
        }

        /// <summary>
        ///     Keep it synchronous.
        ///     Otherwise call from js script will not be able to return the cached user preferences values as we expect to
        ///     return them immediately. The only exception is for a case when the requested preferences do not contain user
        ///     preferences saved for the current app. In this case javascript api is expected to throw exception or return a
        ///     Promise.resolve(null).
        /// </summary>
        private Task<string> PreferencesOperationRequest(PreferencesOperation request)
        {
            // Leading slashes are stripped, so "/Toolbar/Magneto/Layout/x" and
            // "Toolbar/Magneto/Layout/x" both resolve to null without reaching the preferences
            // manager.
            if (request.Key.TrimStart('/').StartsWith("Toolbar/Magneto/Layout"))
            {
                return Task.FromResult<string>(null);
            }

            switch (request.OperationType)
            {
                case PreferencesOperationType.Get:
                {
                    return _preferencesManager.Get(request.Key);
                }
                case PreferencesOperationType.Set:
                {
                    // The value is captured before the call, so the returned task resolves to the
                    // value that was written, not to anything Set returns.
                    string valueToSet = request.Value;
                    return _preferencesManager
                        .Set(request.Key, valueToSet, true)
                        .ContinueWith(t => valueToSet);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(request.OperationType));
            }
        }

        /// <summary>
        /// Detaches and force-closes the browser; because its handlers are removed first, Closed is
        /// not raised and the app can later be restored.
        /// </summary>
        public Task OnSessionExpired()
        {
            SetWebBrowser(null);
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Builds a fresh browser from the current app definition; this relies on OnSessionExpired
        /// having already cleared the previous one.
        /// </summary>
        public Task OnSessionRestored()
        {
            return LoadBrowser();
        }

        public override string ToString()
        {
            // Shows the fixed BrowserAppId next to the current browser Id, which differs after a
            // reload or session restore.
            return $"[BrowserAppId: {BrowserAppId}, currentBrowserId: {WebBrowser?.Id} Hwnd: {BrowserHwnd}]";
        }

        /// <summary>
        /// The three set-up tasks are started together on the thread pool, and each one logs and
        /// swallows its own exceptions. Awaiting WhenAll therefore waits for all of them but does
        /// not fault because of them. The brand bar runs only when timeout tracking is on, and a
        /// blank custom script is skipped.
        /// </summary>
        internal async Task Initialize(string customStartUpScript = "")
        {
            Task injectingBrandBarTask = _properties.TrackTimeout
                ? TaskHelper.LogAndIgnoreExceptions(
                    TaskHelper.ScheduleOnThreadPool(InjectInvisibleBrandbar),
                    Log,
                    $"Browser {BrowserAppId} exception while injecting brand bar")
                : TaskHelper.CompletedTask;

            Task setupScrollbarsTask = TaskHelper.LogAndIgnoreExceptions(
                TaskHelper.ScheduleOnThreadPool(this.SetupScrollBars),
                Log,
                $"Browser {BrowserAppId} exception while configuring scrollbars");

            Task customStartupTask = string.IsNullOrWhiteSpace(customStartUpScript)
                ? TaskHelper.CompletedTask
                : TaskHelper.LogAndIgnoreExceptions(
                    TaskHelper.ScheduleOnThreadPool(() => ExecuteJavaScript(customStartUpScript)),
                    Log,
                    $"Browser {BrowserAppId} exception while executing custom start-up script");

            await Task
                .WhenAll(injectingBrandBarTask, setupScrollbarsTask, customStartupTask)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the text after the location URL. For example, location URL "A" and launch URL
        /// "A/page?x=1" give "/page?x=1", and equal URLs give an empty, non-null suffix. The result
        /// is null when the app or location is missing or the prefix does not match.
        /// </summary>
        private static string GetBrowserUrlSuffix(IAppsCache appsCache, WebBrowserAppProperties properties)
        {
            var webApp = appsCache.GetAppOrNull<IWebApp>(properties.AppKey);
            var originalUrl = webApp?.GetLocation(properties.LocationName)?.Url;
            if (string.IsNullOrEmpty(originalUrl) || !properties.Url.StartsWith(originalUrl))
            {
                return null;
            }

            return properties.Url.Remove(0, originalUrl.Length);
        }

        /// <summary>
        /// Fetches the brand bar script for this app from the toolbar server address and runs it in
        /// the current browser.
        /// </summary>
        private async Task InjectInvisibleBrandbar()
        {
            Log.InfoFormat("Browser app {0} injecting brand bar", BrowserAppId);
            string injectBrandBarScript = ReauthenticationUtil.GetInjectBrandBarScript(
                    _toolbarContext.Location.ToolbarServerUri.ToString(),
                    _properties.AppId);
            await ExecuteJavaScript(injectBrandBarScript).ConfigureAwait(false);
        }

        /// <summary>
        /// Default mode leaves the page's overflow style untouched, and any unlisted mode throws.
        /// </summary>
        private async Task SetupScrollBars()
        {
            string scrollbarmode;
            switch (_properties.ScrollBarMode)
            {
                case ScrollBarMode.Hidden:
                    scrollbarmode = "hidden";
                    break;
                case ScrollBarMode.Forced:
                    scrollbarmode = "auto";
                    break;
                case ScrollBarMode.Default:
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Only the body's overflow is set, so scroll containers inside the page keep their own
            // styles.
            string script = $"document.body.style.overflow='{scrollbarmode}'";
            await ExecuteJavaScript(script).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts the script without waiting for it; only the first 50 characters are logged, both
        /// here and in the failure message.
        /// </summary>
        private void ExecuteJavaScriptSafe(string javaScript)
        {
            Log.DebugFormat("Browser app {0} execute java script {1}", BrowserAppId, javaScript.TruncateLongString(50));
            ExecuteJavaScript(javaScript).IgnoreAwait(Log, "An exception occurred on executing java script '{0}'", javaScript.TruncateLongString(50));
        }

        /// <summary>
        /// Quietly does nothing when no browser is attached, so callers cannot tell whether the
        /// script ran.
        /// </summary>
        private async Task ExecuteJavaScript(string javaScript)
        {
            var webBrowser = WebBrowser;
            if (webBrowser != null)
            {
                await webBrowser.ExecuteJavaScript(javaScript);
            }
        }

        private void OnWindowActionRequested(WebBrowserWindowAction windowAction)
        {
            WindowActionRequested(windowAction);
        }

        /// <summary>
        /// Reacts only to updates for this app's key. The cast assumes the updated app is a web
        /// app. When the suffix is null the rebuilt URL equals _browserUrl, so no update is ever
        /// signalled. _browserUrl is not changed here, so repeated updates keep notifying until the
        /// next LoadBrowser.
        /// </summary>
        private void OnUpdatedApp(IToolbarApp application)
        {
            bool isUpdatedApp = application.AppKey == _properties.AppKey;
            if (isUpdatedApp)
            {
                string newAppUrl = GetWebBrowserProperties((IWebApp) application).Url;
                bool isBrowserUrlUpdated = newAppUrl != _browserUrl;
                if (isBrowserUrlUpdated)
                {
                    TaskHelper
                        .ScheduleOnThreadPool(() => WebBrowser?.OnApplicationVersionUpdated())
                        .LogAndIgnoreExceptions(Log, $"An exception occured during application version updated {_properties.AppKey}")
                        .IgnoreAwait();
                }
            }
        }

        /// <summary>
        /// The browser is detached before Closed fires, so subscribers see a closed app with no
        /// browser; a second call only logs at debug level.
        /// </summary>
        private void OnBrowserClosed()
        {
            SetWebBrowser(null);
            if (_closed.TryFire())
            {
                Log.InfoFormat("Browser app {0} closed", BrowserAppId);
            }
            else
            {
                Log.DebugFormat("Browser app {0} OnBrowserClosed called when app already closed", BrowserAppId);
            }
        }

        /// <summary>
        /// Gets a host for this app's browser engine with no progress reporting and no
        /// cancellation. _browserUrl is updated before the browser is created, and the new browser
        /// replaces whatever is currently attached.
        /// </summary>
        private async Task LoadBrowser()
        {
            var cancellationToken = CancellationToken.None;
            IWebBrowserHost webBrowserHost = await _webBrowserHostCache.GetHost(
                    _properties.BrowserEngine,
                    InlineProgress<IProgressStatus>.NoOp,
                    cancellationToken)
                .ConfigureAwait(false);

            var browserProperties = GetWebBrowserProperties();
            _browserUrl = browserProperties.Url;

            IWebBrowser webBrowser = await webBrowserHost
                .CreateWebBrowser(browserProperties, progress: null, perfMonitor: null, cancellationToken: cancellationToken)
                .ConfigureAwait(false);
            SetWebBrowser(webBrowser);
        }

        /// <summary>
        /// Fire-and-forget because the browser event is synchronous; exceptions from ReloadApp are
        /// not awaited here.
        /// </summary>
        private void OnReloadApp()
        {
            ReloadApp().IgnoreAwait();
        }

        /// <summary>
        /// Zoom is persisted per app key, not per instance, and the result is not awaited.
        /// </summary>
        private void OnZoomScaleUpdated(int zoomScale)
        {
            _webBrowserAppSettingProvider
                .SetZoomScale(AppKey, zoomScale)
                .IgnoreAwait();
        }

        /// <summary>
        /// Order matters here. The layout is saved while the old browser still exists, the old
        /// browser is closed (without raising Closed), and then a new one is built with a URL
        /// rebuilt from the latest app definition.
        /// </summary>
        public async Task ReloadApp()
        {
            Log.Info($"Reloading application: {BrowserAppId}");

            IWebBrowserLayoutHandler layoutHandler;
            lock (_lockObject)
            {
                layoutHandler = _layoutHandler;
            }

            if (layoutHandler != null)
            {
                Log.Info($"Saving layout: {BrowserAppId}");
                await layoutHandler.OnLayoutUpdated();
            }

            Log.Info($"Reloading browser: {BrowserAppId}");
            SetWebBrowser(null);
            await LoadBrowser();

            Log.Info($"Browser reloaded: {BrowserAppId}");
        }

        /// <summary>
        /// Uses GetApp rather than GetAppOrNull, so it expects this app to still be in the cache.
        /// </summary>
        private WebBrowserProperties GetWebBrowserProperties()
        {
            IWebApp app = _appsCache.GetApp<IWebApp>(_properties.AppKey);
            return GetWebBrowserProperties(app);
        }

        /// <summary>
        /// Without a suffix the last used URL is reused unchanged. With one, the app's current
        /// location URL is used as the base so location changes take effect: if the location moved
        /// from "A" to "B" and the suffix is "/page", the result is "B/page".
        /// </summary>
        private WebBrowserProperties GetWebBrowserProperties(IWebApp application)
        {
            var url = _browserUrl;
            if (_browserUrlSuffix != null)
            {
                AppLocation appLocation = application.GetLocation(_properties.LocationName);
                url = appLocation != null ? appLocation.Url : _properties.Url;
                url += _browserUrlSuffix;
            }

            return new WebBrowserProperties(
                url,
                _properties.AppKey,
                _properties.AppName,
                _properties.AppInstanceId,
                _properties.NeedAuthentication,
                _properties.SessionTimeout,
                _properties.LaunchExlusively,
                _properties.EnvironmentVariables,
                analyticInjection: _properties.AnalyticInjection);
        }
    }
}
