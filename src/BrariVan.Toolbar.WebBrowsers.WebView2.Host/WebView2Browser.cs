/*
 * Hosts one WebView2 browser in a WPF window and connects it to the host callback adaptor and to
 * page script. The window is either hidden and off-screen for host-controlled browsers, or a
 * visible popup. Initialize picks a dispatcher (a new STA thread or the host's), creates the
 * window, sets up CoreWebView2, injects host objects and scripts, and navigates. The first
 * successful NavigationCompleted sets _initialized, which gates the navigation, script and
 * notification calls. Calls from other threads are marshalled to _dispatcher, because the window
 * and CoreWebView2 are only touched there. Page script answers through the
 * WebView2HostObjectScript host object and through postMessage JSON handled in
 * OnWebMessageReceived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Synapse.WebBrowser;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.CrossWindow;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Download;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.EventHandlers;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Find;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host;
using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;

internal sealed class WebView2Browser : IDisposable
{
    /// <summary>
    /// Title given to popup windows until the page's document title replaces it through
    /// OnDocumentTitleChanged.
    /// </summary>
    private const string DefaultTitle = "Autobahn";
    /// <summary>
    /// Navigation target used when Initialize gets a null url. Documents, titles and navigation
    /// starts at this address are skipped by the DOM-loaded, title and navigation-starting handlers
    /// and by the popup watchdog.
    /// </summary>
    private const string AboutBlank = "about:blank";
    /// <summary>
    /// Token added to the WebView2 user agent by ApplyUserAgentMarker; the Contains check there
    /// keeps it from being added twice.
    /// </summary>
    private const string UserAgentMarker = "BLOCKEXCEPTION NAR 58567-1";
    /// <summary>
    /// Number of failed window creations LoadExternallyControlledBrowserWindow tolerates. Each
    /// failure waits 0.2 s, so five failures add about one second of delays before the last error
    /// is rethrown.
    /// </summary>
    private const int MaxWindowInitializationRetryAttempts = 5;

    private static readonly ILog Log = LogManager.GetLogger<WebView2Browser>();
    /// <summary>
    /// Shared by all browsers: how many live windows each dispatcher hosts, so a dispatcher is shut
    /// down only when its last window closes.
    /// </summary>
    private static readonly ConcurrentDictionary<Dispatcher, int> _dispatcherWindowCounts = new();
    /// <summary>
    /// How long Initialize waits for _initTaskCompletionSource before showing and reporting an
    /// initialization timeout.
    /// </summary>
    private static readonly TimeSpan MaxInitializationTime = TimeSpan.FromSeconds(37);
    /// <summary>
    /// Delay after which TryClose's continuation checks _closeConfirmed before registering the
    /// onbeforeunload MIS event.
    /// </summary>
    private static readonly TimeSpan OnBeforeUnloadHeuristicTimeout = TimeSpan.FromSeconds(1);
    /// <summary>
    /// How long MagnetoGetLayout waits for the page's magneto.getLayoutResponse message.
    /// </summary>
    private static readonly TimeSpan MagnetoGetLayoutTimeout = TimeSpan.FromSeconds(9);
    /// <summary>
    /// How long PerformClosingAction waits for the page's closing.performClosingActionResponse
    /// message.
    /// </summary>
    private static readonly TimeSpan PerformClosingActionTimeout = TimeSpan.FromSeconds(60);
    /// <summary>
    /// Time a popup navigation may run without a successful NavigationCompleted before the watchdog
    /// shows a load failure.
    /// </summary>
    private static readonly TimeSpan PopupNavigationWatchdogTimeout = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Total budget shared by both waits in WaitForSynapseRegistrationsAsync.
    /// </summary>
    private static readonly TimeSpan SynapseRegistrationTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Completed by the first successful navigation, or for popups as soon as the window is loaded.
    /// Faulted by window-creation errors, and cancelled if the window closes before initialization.
    /// </summary>
    private readonly TaskCompletionSource<object> _initTaskCompletionSource = new();
    /// <summary>
    /// Lets GetApplicationDescriptor callers wait for the descriptor passed to Initialize.
    /// </summary>
    private readonly TaskCompletionSource<BrowserApplicationDescriptor> _applicationDescriptorSource = new();
    private readonly List<WebView2Browser> _childBrowsers = new List<WebView2Browser>();
    private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;
    private readonly ITimedTaskFactory _timedTaskFactory;
    private readonly IWebBrowserEventsListenerFactory _webBrowserEventsListenerFactory;
    private readonly WebView2BrowserType _browserType;
    private readonly bool _disableOnBeforeUnloadDialogs;
    private readonly IZoomHandler _zoomHandler;
    /// <summary>
    /// Parsed once per process from the command line; InitializeWebTracker reads the toolbar.*
    /// arguments from it.
    /// </summary>
    private static readonly CommandLineArgumentParser _trackerCommandLineParser = new(string.Empty, Environment.GetCommandLineArgs());

    /// <summary>
    /// Last URL a top-level, non-redirected navigation targeted. Used as the failed URL in timeout
    /// and popup failure reports.
    /// </summary>
    private volatile string _navigatingUrl = AboutBlank;
    /// <summary>
    /// Set by the first successful navigation and never cleared. Navigate, Reload,
    /// ExecuteJavaScript and the notification methods do nothing until then.
    /// </summary>
    private volatile bool _initialized;
    /// <summary>
    /// Thread that owns _window and its WebView2. It is set on the new STA thread or to the host
    /// dispatcher, and other threads read it to marshal their calls.
    /// </summary>
    private Dispatcher _dispatcher;
    private WebView2BrowserWindow _window;
    private Dispatcher _hostDispatcher;
    /// <summary>
    /// Set by the window Closed handler and by Dispose; once true, script and navigation calls are
    /// dropped.
    /// </summary>
    private volatile bool _closed;
    /// <summary>
    /// 0 until Dispose runs, then 1; swapped with Interlocked so teardown happens once.
    /// </summary>
    private volatile int _disposed;
    private readonly IWebView2DialogService _webView2DialogService;
    private WebView2HostObjectScript _webView2HostObjectScript;
    /// <summary>
    /// Guarded by _hostObjectSemaphore; set only after the host object and the injection script
    /// were both registered.
    /// </summary>
    private bool _hostObjectAdded;
    private int _closingInProgress;    // 0 = idle, 1 = in progress
    /// <summary>
    /// Set by TryClose's queued step and read by the delayed MIS-event check started there.
    /// </summary>
    private bool _closeConfirmed;
    /// <summary>
    /// Popup watchdog state. It holds the NavigationId of the latest popup navigation, used for
    /// logging. A counter is bumped on each popup navigation so an older watchdog can tell it is
    /// stale. A flag records whether that navigation completed successfully.
    /// </summary>
    private long _latestPopupNavigationId;
    private long _latestPopupNavigationEpoch;
    private volatile bool _latestPopupNavigationCompleted;
    /// <summary>
    /// Cancels the current popup watchdog. It is swapped atomically on each popup navigation, on
    /// success and in Dispose, and the replaced source is cancelled and disposed.
    /// </summary>
    private CancellationTokenSource _popupNavigationWatchdogCts;
    private WebView2PlexusSchemeRegistrar _plexusRegistrar;
    private WebView2LogSchemeRegistrar _logSchemeRegistrar;
    private WebView2FindSchemeRegistrar _findSchemeRegistrar;
    /// <summary>
    /// Window state seen before the latest StateChanged, so OnWindowStateChanged can detect a
    /// restore from Minimized.
    /// </summary>
    private WindowState? _lastKnownWindowState;
    /// <summary>
    /// 0 until RegisterZoomListener first runs; the Interlocked swap keeps the ZoomFactorChanged
    /// handler from being attached twice.
    /// </summary>
    private int _zoomSubscribed;
    private readonly object _prefLock = new();
    /// <summary>
    /// Keys registered by page script, read and written under _prefLock; IsInterestedInPreference
    /// checks whether an updated key contains any of them.
    /// </summary>
    private readonly HashSet<string> _preferenceListenerKeys = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Single-shot flag for InitializeWebTracker.
    /// </summary>
    private int _trackerInjectionFlag;
    private volatile bool _isSessionLockSubscribed;
    /// <summary>
    /// Set by SetInitialCookies and copied into the WebView2 cookie manager in PrepareAndNavigate,
    /// before the first navigation.
    /// </summary>
    private CookieCollection _initialCookies;
    private WebView2NewWindowHandler _newWindowHandler;
    /// <summary>
    /// True between the page's magneto.connected message and the next top-level navigation. Layout
    /// calls made while it is false are stored and replayed on connect.
    /// </summary>
    private volatile bool _magnetoConnected;
    /// <summary>
    /// Magneto state kept under _magnetoLock: whether any layout was ever requested, and the last
    /// requested operation to replay after each reconnect. That operation is either the default
    /// layout or a content string.
    /// </summary>
    private bool _magnetoInitialLayoutApplied;
    private bool _magnetoHasPendingLayout;
    private bool _magnetoPendingIsDefault;
    private string _magnetoPendingContent;
    /// <summary>
    /// Pending MagnetoGetLayout replies keyed by request id, filled from OnWebMessageReceived.
    /// </summary>
    private readonly AwaitableDictionary<string, string> _magnetoLayoutResponses = new();
    private readonly object _magnetoLock = new();
    private readonly IConsoleLoggerRegistry _consoleLoggerRegistry;

    private readonly IWebView2ConsoleLogger _consoleLogger;
    private CoreWebView2DevToolsProtocolEventReceiver? _coreWebView2DevToolsProtocolEventReceiver;
    private WebView2DownloadHandler? _downloadHandler;

    private ISynapseJsBridge? _synapseBridge;
    private int _synapseInitialized;   // 0 = NOT YET ATTEMPTED; 1 = ATTEMPTED (single-shot)
    private int _synapseBridgesDisposed;    // 0 = alive; 1 = disposed/shut down
    /// <summary>
    /// Process-wide count of live main Synapse bridges across all browsers, used only in diagnostic
    /// logs.
    /// </summary>
    private static int _liveSynapseBridgeCount;
    private int _synapseBootstrapRegistered;   // 0 = bootstraps not yet registered on this CoreWebView2
    /// <summary>
    /// Ids of the bootstrap scripts registered on the CoreWebView2, so
    /// RemoveSynapseBootstrapScripts can unregister them before new ones are added.
    /// </summary>
    private readonly List<string> _synapseBootstrapScriptIds = new();
    /// <summary>
    /// Completed once the Synapse bootstrap scripts have been registered, skipped or failed;
    /// PrepareAndNavigate waits on it with a timeout. Continuations run asynchronously, so
    /// completing it on the UI thread does not run waiters inline.
    /// </summary>
    private readonly TaskCompletionSource<bool> _synapseBootstrapReadyTcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Per-frame Synapse bridges keyed by context id. Added in OnFrameCreated and removed when the
    /// frame is destroyed or the browser closes.
    /// </summary>
    private readonly ConcurrentDictionary<WebView2ContextId, WebView2SynapseBridge> _frameSynapseBridges = new();
    private readonly IHostAreaIdCache _hostAreaIdCache;
    /// <summary>
    /// For popups: the id of the browser that opened it, and a lookup that GetHostAreaIdAsync uses
    /// to borrow the parent's host area id.
    /// </summary>
    private readonly int? _parentBrowserId;
    private readonly Func<int, WebView2Browser?> _browserLookup;
    /// <summary>
    /// Serializes EnsureHostObjectsAsync so the host object and injection script are added at most
    /// once.
    /// </summary>
    private readonly SemaphoreSlim _hostObjectSemaphore = new(1, 1);

    /// <summary>
    /// Applied to the popup's top-level window.name and window.__abSelfChildCid by document-created
    /// scripts in PrepareAndNavigate. Values set after that step reach no existing window.
    /// </summary>
    private volatile string _popupWindowName;
    private volatile string _popupSelfChildCid;
    private BrowserApplicationDescriptor _browserApplicationDescriptor;
    private byte[] _popupIconData;
    /// <summary>
    /// Popup size and position from SetPopupBounds. A null width or height falls back to 1280 by
    /// 800 in ApplyPopupBounds; a null left or top leaves that coordinate unchanged.
    /// </summary>
    private int? _popupRequestedWidth;
    private int? _popupRequestedHeight;
    private int? _popupRequestedLeft;
    private int? _popupRequestedTop;
    /// <summary>
    /// Set by page script through MarkCrossWindowDocumentReady and reset on each top-level,
    /// non-redirected navigation start.
    /// </summary>
    private volatile bool _crossWindowDocumentReady;

    /// <summary>
    /// Stores the collaborators and registers with CrossWindowMessageRelay at once, before any
    /// window exists. The entry is removed by the window Closed handler or by Dispose.
    /// parentBrowserId and browserLookup are only used by popups.
    /// </summary>
    public WebView2Browser(int id,
        IWebBrowserHostCallbackAdaptor callbackAdaptor,
        ITimedTaskFactory timedTaskFactory,
        IWebBrowserEventsListenerFactory webBrowserEventsListenerFactory,
        WebView2BrowserType browserType,
        IWebView2DialogService webView2DialogService,
        IConsoleLoggerRegistry consoleLoggerRegistry,
        IWebView2ConsoleLogger consoleLogger,
        IHostAreaIdCache hostAreaIdCache,
        bool disableOnBeforeUnloadDialogs,
        int? parentBrowserId = null,
        Func<int, WebView2Browser?> browserLookup = null)
    {
        Id = id;
        _callbackAdaptor = callbackAdaptor;
        _timedTaskFactory = timedTaskFactory;
        _webBrowserEventsListenerFactory = webBrowserEventsListenerFactory;
        _browserType = browserType;
        _webView2DialogService = webView2DialogService;
        _consoleLoggerRegistry = consoleLoggerRegistry;
        _disableOnBeforeUnloadDialogs = disableOnBeforeUnloadDialogs;
        _zoomHandler = new ZoomHandler();
        _consoleLogger = consoleLogger;
        _hostAreaIdCache = hostAreaIdCache;
        _parentBrowserId = parentBrowserId;
        _browserLookup = browserLookup;
        // The host object script gets a reference back to this browser; EnsureHostObjectsAsync
        // exposes it to page script.
        _webView2HostObjectScript = new(this, _callbackAdaptor, _consoleLoggerRegistry, _consoleLogger);

        // Register in cross-window relay so peers can verify us and deliver messages.
        CrossWindowMessageRelay.Instance.RegisterBrowser(Id, this);
    }

    /// <summary>
    /// Counts one more window on the dispatcher. Each call is balanced by ReleaseDispatcher when
    /// the window closes or when window creation fails.
    /// </summary>
    private static void AcquireDispatcher(Dispatcher dispatcher)
    {
        _dispatcherWindowCounts.AddOrUpdate(dispatcher, 1, (d, count) => count + 1);
    }

    /// <summary>
    /// Decrements the dispatcher's window count and shuts the dispatcher down at SystemIdle
    /// priority when the count reaches zero. Example: two browsers sharing the host dispatcher take
    /// it from 0 to 2. The first close leaves 1 and returns; the second reaches 0, removes the
    /// entry and starts shutdown. A dispatcher with no entry is added as 0 and shut down at once.
    /// </summary>
    private static void ReleaseDispatcher(Dispatcher dispatcher, int browserId)
    {
        var remaining = _dispatcherWindowCounts.AddOrUpdate(dispatcher, 0, (d, count) => count - 1);
        if (remaining > 0)
        {
            Log.InfoFormat("Browser {0} released dispatcher; keeping it alive ({1} window(s) still using it)", browserId, remaining);
            return;
        }

        _dispatcherWindowCounts.TryRemove(dispatcher, out _);
        Log.InfoFormat("Browser {0} released last window on dispatcher; shutting it down", browserId);
        // Skips a second shutdown request when one is already under way.
        if (!dispatcher.HasShutdownStarted)
        {
            // Once shutdown completes, Dispatcher.Run returns on the thread running this
            // dispatcher, which lets a browser-owned STA thread end.
            dispatcher.BeginInvokeShutdown(DispatcherPriority.SystemIdle);
        }
    }

    /// <summary>
    /// Popups have no host area of their own, so they follow _parentBrowserId through
    /// _browserLookup and recurse. A popup opened from a popup therefore resolves to its first
    /// non-popup ancestor. Without a resolvable parent, the default UiKey is returned. Other
    /// browser types ask the cache by Id.
    /// </summary>
    internal async Task<UiKey> GetHostAreaIdAsync()
    {
        if (_browserType == WebView2BrowserType.Popup)
        {
            if (_parentBrowserId.HasValue && _browserLookup != null)
            {
                var parent = _browserLookup(_parentBrowserId.Value);
                if (parent != null)
                {
                    Log.DebugFormat("Browser {0} GetHostAreaIdAsync: resolving via parent browser {1}",
                        Id, _parentBrowserId.Value);
                    return await parent.GetHostAreaIdAsync();
                }
            }

            Log.DebugFormat("Browser {0} GetHostAreaIdAsync skipped: popups do not have a host area id and no parent could be resolved", Id);
            return default;
        }
        return await _hostAreaIdCache.GetHostAreaId(Id);
    }

    public int Id { get; }

    public event Action<WebView2Browser> OnClosed = s => { };
    private readonly TaskCompletionSource<string> _hostAreaIdTcs = new();

    public nint Hwnd { get; private set; }

    public WebView2? WebView2Control => _window?.WebView2Control;

    /// <summary>
    /// Reads the CoreWebView2 on its owning thread. It reads directly when there is no dispatcher
    /// yet or the caller is already on it, and otherwise goes through InvokeAsync. Returns null
    /// while the window or control does not exist.
    /// </summary>
    internal async Task<CoreWebView2?> GetCoreWebView2Async()
    {
        var dispatcher = _dispatcher;
        if (dispatcher == null)
        {
            return _window?.WebView2Control?.CoreWebView2;
        }

        if (dispatcher.CheckAccess())
        {
            return _window?.WebView2Control?.CoreWebView2;
        }

        return await dispatcher.InvokeAsync(() => _window?.WebView2Control?.CoreWebView2);
    }

    /// <summary>
    /// Attached in SubscribeOnBrowserEvents, so it must be set before the window's CoreWebView2 is
    /// ready.
    /// </summary>
    internal void SetNewWindowHandler(WebView2NewWindowHandler handler)
    {
        _newWindowHandler = handler;
    }

    /// <summary>
    /// PrepareAndNavigate reads this once before the first navigation, so it must be set before
    /// Initialize.
    /// </summary>
    internal void SetPopupWindowName(string windowName)
    {
        _popupWindowName = windowName;
    }

    internal void SetPopupSelfChildId(string cid)
    {
        _popupSelfChildCid = cid;
    }

    /// <summary>
    /// Blank keys are ignored; the set ignores case, so registering a key again in different case
    /// adds nothing.
    /// </summary>
    internal void RegisterPreferenceListener(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return;
        }
        lock (_prefLock)
        {
            _preferenceListenerKeys.Add(key);
        }
    }

    /// <summary>
    /// Only the first call subscribes. The handler is attached on the UI thread because
    /// WebView2Control belongs to it.
    /// </summary>
    internal void RegisterZoomListener()
    {
        if (Interlocked.Exchange(ref _zoomSubscribed, 1) == 0)
        {
            _dispatcher?.BeginInvoke(new Action(() =>
            {
                _window!.WebView2Control.ZoomFactorChanged += OnZoomFactorChanged;
            }));
        }
    }

    /// <summary>
    /// Enables NotifySessionLockStateChanged for this browser; nothing here clears the
    /// subscription.
    /// </summary>
    internal void RegisterSessionLockListener()
    {
        _isSessionLockSubscribed = true;
        Log.InfoFormat("Browser {0} registered session lock listener", Id);
    }

    /// <summary>
    /// Forwards the lock state to ab_toolbar._notifySessionLockStateChanged only after
    /// RegisterSessionLockListener and the first successful load. The page function is optional,
    /// and its errors are swallowed inside the script.
    /// </summary>
    internal void NotifySessionLockStateChanged(bool isLocked)
    {
        if (!_isSessionLockSubscribed || _closed || !_initialized)
        {
            return;
        }

        // C# bool formatting gives True/False, which are not JavaScript literals, hence the
        // explicit lowercase strings.
        var isLockedJs = isLocked ? "true" : "false";
        var script =
            $"try {{ if (window.ab_toolbar && typeof ab_toolbar._notifySessionLockStateChanged === 'function') {{ ab_toolbar._notifySessionLockStateChanged({isLockedJs}); }} }} catch(e) {{}}";
        ExecuteJavaScript("NotifySessionLockStateChanged", script);
    }

    /// <summary>
    /// Returns true when the updated key contains any registered key as a substring. Example: with
    /// "theme" registered, "ui.theme.color" matches and "layout" does not. Null or empty keys never
    /// match.
    /// </summary>
    internal bool IsInterestedInPreference(string updatedKey)
    {
        if (string.IsNullOrEmpty(updatedKey))
        {
            return false;
        }
        lock (_prefLock)
        {
            foreach (var key in _preferenceListenerKeys)
            {
                if (updatedKey.IndexOf(key) >= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal void NotifyPreferenceUpdated(string key, string value)
    {
        if (_closed || !_initialized)
        {
            return;
        }

        // Both strings are JSON-encoded, so quotes and backslashes reach the page as valid string
        // literals; null becomes an empty string.
        var keyJson = JsonConvert.SerializeObject(key ?? string.Empty);
        var valueJson = JsonConvert.SerializeObject(value ?? string.Empty);
        var script = $@"
                if (window.ab_toolbar && typeof ab_toolbar._notifyPreferenceUpdated === 'function') {{
                    ab_toolbar._notifyPreferenceUpdated({keyJson}, {valueJson});
                }}";
        ExecuteJavaScript("NotifyPreferenceUpdated", script);
    }

    /// <summary>
    /// Calls ab_toolbar._notifyAppVersionUpdated if the page defined it; errors stay inside the
    /// page.
    /// </summary>
    public void NotifyApplicationVersionUpdated()
    {
        if (_closed || !_initialized)
        {
            return;
        }

        var script = "try { if (window.ab_toolbar && typeof ab_toolbar._notifyAppVersionUpdated === 'function') { ab_toolbar._notifyAppVersionUpdated(); } } catch(e) {}";
        ExecuteJavaScript("NotifyApplicationVersionUpdated", script);
    }

    /// <summary>
    /// Runs on the UI thread when the control's zoom changes, once RegisterZoomListener has
    /// attached it.
    /// </summary>
    private void OnZoomFactorChanged(object? sender, EventArgs e)
    {
        if (_closed || !_initialized)
        {
            return;
        }

        double zoomFactor = _window!.WebView2Control.ZoomFactor;
        // InvariantCulture keeps a dot as decimal separator. 1.25 stays "1.25" even where the
        // current culture would write "1,25", which JavaScript would read as two arguments.
        var script = $@"
                if (window.ab_toolbar && typeof ab_toolbar._notifyZoomChanged === 'function') {{
                    ab_toolbar._notifyZoomChanged({zoomFactor.ToString(CultureInfo.InvariantCulture)});
                }}";
        ExecuteJavaScript("NotifyZoomChanged", script);
    }

    /// <summary>
    /// Passes the executed menu command key, JSON-encoded, to window.onMenuCommand if the page
    /// defined one.
    /// </summary>
    internal void OnMenuCommandExecuted(string commandKey)
    {
        if (_closed || !_initialized)
        {
            return;
        }

        var script = $@"
                if (window.onMenuCommand && typeof window.onMenuCommand === 'function') {{
                    window.onMenuCommand({JsonConvert.SerializeObject(commandKey ?? string.Empty)});
                }}";
        ExecuteJavaScript("OnMenuCommandExecuted", script);
    }

    /// <summary>
    /// Without a host dispatcher the browser runs on its own STA thread.
    /// </summary>
    public async Task Initialize(string url, BrowserApplicationDescriptor applicationDescriptor)
    {
        await Initialize(url, applicationDescriptor, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Stores the descriptor and start URL, starts window creation on the chosen dispatcher, then
    /// waits up to MaxInitializationTime. For non-popups the wait ends only on the first successful
    /// navigation. A page that fails with an HTTP error or hangs therefore leads to
    /// NotifyInitializationTimeout after 37 seconds.
    /// </summary>
    public async Task Initialize(string url, BrowserApplicationDescriptor applicationDescriptor, Dispatcher hostDispatcher)
    {
        _hostDispatcher = hostDispatcher;
        _browserApplicationDescriptor = applicationDescriptor;
        // Completed here so GetApplicationDescriptor callers that were waiting are released.
        _applicationDescriptorSource.TrySetResult(applicationDescriptor);
        _navigatingUrl = url ?? AboutBlank;
        Log.InfoFormat("WebView2Browser {0} initializing url='{1}'", Id, _navigatingUrl);

        // Console logs for this browser go under the descriptor's log folder; the descriptor is
        // dereferenced, so it must not be null.
        _consoleLoggerRegistry.RegisterBrowser(Id, applicationDescriptor.LogFolder);

        LoadBrowserWindowOnOwnDispatcher();

        if (await _initTaskCompletionSource.Task.TimeoutAfter(MaxInitializationTime))
        {
            Log.InfoFormat("WebView2Browser {0} successfully initialized and started to load the target page. Initial url='{1}'", Id, _navigatingUrl);
        }
        else
        {
            Log.WarnFormat("WebView2Browser {0} initialization timeout: the target page loading has not started after {1} seconds of waiting.", Id, MaxInitializationTime.TotalSeconds);
            NotifyInitializationTimeout();
        }
    }

    /// <summary>
    /// Shows the load-failure view on the UI thread if a window exists, with Reload as the retry
    /// action, and reports the same failure to the host. The URL is captured before queuing, so a
    /// navigation starting meanwhile does not change what is reported.
    /// </summary>
    private void NotifyInitializationTimeout()
    {
        string failedUrl = _navigatingUrl;
        _dispatcher?.BeginInvoke(new Action(() =>
        {
            try
            {
                if (_window != null)
                {
                    var info = new LoadStatusInfo(_browserApplicationDescriptor?.AppKey,
                        _browserApplicationDescriptor?.Url,
                        failedUrl,
                        "InitializationTimeout",
                        0,
                        Contracts.LoadErrorType.ConnectionRelated,
                        "The page could not be loaded in time.",
                        _browserApplicationDescriptor?.AppName,
                        "WebView2",
                        string.Empty);
                    _window.ShowLoadFailure(info, null, () => Reload(), () => OpenSupportContacts());
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Browser {0} exception while showing initialization timeout failure", ex, Id);
            }
        }));

        // Sent whether or not a window exists, so the host learns of the timeout either way.
        var signal = new WebBrowserLoadStatusChangedDto
        {
            Successfully = false,
            ErrorType = Contracts.LoadErrorType.ConnectionRelated,
            FailedUrl = failedUrl,
            OriginalErrorCodeName = "InitializationTimeout",
            OriginalErrorCode = 0,
            ErrorDescription = "The page could not be loaded in time.",
            AppKey = _browserApplicationDescriptor?.AppKey,
            AppName = _browserApplicationDescriptor?.AppName,
            InitialUrl = _browserApplicationDescriptor?.Url,
            BrowserType = "WebView2",
            EngineVersion = ""
        };
        _callbackAdaptor.LoadStatusChanged(Id, signal);
    }

    /// <summary>
    /// Uses the host dispatcher when one was given. Otherwise it starts a dedicated STA thread,
    /// makes that thread's dispatcher _dispatcher, and runs its message loop until
    /// ReleaseDispatcher shuts it down. Errors at any stage are recorded on
    /// _initTaskCompletionSource.
    /// </summary>
    private void LoadBrowserWindowOnOwnDispatcher()
    {
        if (_hostDispatcher != null)
        {
            LoadBrowserWindowOnHostDispatcher(_hostDispatcher);
            return;
        }

        try
        {
            Log.TraceFormat("Browser {0} creating own STA thread", Id);
            var thread = new Thread(() =>
            {
                try
                {
                    Log.InfoFormat("Browser {0} running the own Dispatcher message queue", Id);
                    // Must be read on the new thread, since CurrentDispatcher creates the
                    // dispatcher for the calling thread.
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    // Queued before Dispatcher.Run, so window creation is the loop's first work
                    // item.
                    _dispatcher.BeginInvoke(new Action(async () =>
                        {
                            try
                            {
                                var ownDispatcher = _dispatcher;
                                // The count is taken before creating the window and given back if
                                // creation throws, so a failed browser does not keep this
                                // dispatcher from shutting down.
                                AcquireDispatcher(ownDispatcher);
                                try { _window = await LoadBrowserWindow(); }
                                catch { ReleaseDispatcher(ownDispatcher, Id); throw; }
                                EventHandler windowOnClosed = null;
                                // Detaches itself and releases the dispatcher when the window
                                // closes; for the last window on this thread, the message loop
                                // then ends.
                                windowOnClosed = (sender, args) =>
                                {
                                    ((Window)sender).Closed -= windowOnClosed;
                                    ReleaseDispatcher(ownDispatcher, Id);
                                };
                                _window.Closed += windowOnClosed;

                                // Popups count as initialized once their window is loaded; other
                                // types wait for the first successful navigation.
                                if (_browserType == WebView2BrowserType.Popup)
                                {
                                    _initTaskCompletionSource.TrySetResult(null);
                                }
                            }
                            catch (Exception ex)
                            {
                                _initTaskCompletionSource.TrySetException(ex);
                            }
                        }
                    ));
                    // Blocks this thread in the message loop until the dispatcher shuts down.
                    Dispatcher.Run();
                    Log.InfoFormat("WebView2Browser {0} thread exiting", Id);
                }
                catch (Exception ex)
                {
                    _initTaskCompletionSource.TrySetException(ex);
                }
            });

            // WPF windows and WebView2 need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Name = "WebView2UI" + Id;
            thread.Start();
        }
        catch (Exception ex)
        {
            _initTaskCompletionSource.TrySetException(ex);
        }
    }

    /// <summary>
    /// Same steps as the own-thread path, but on the host's dispatcher, which may host several
    /// browser windows. The reference count keeps that dispatcher running until the last of them
    /// closes.
    /// </summary>
    private void LoadBrowserWindowOnHostDispatcher(Dispatcher hostDispatcher)
    {
        try
        {
            _dispatcher = hostDispatcher;
            hostDispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    AcquireDispatcher(hostDispatcher);
                    WebView2BrowserWindow newWindow;
                    try
                    {
                        newWindow = await LoadBrowserWindow();
                        _window = newWindow;
                    }
                    catch { ReleaseDispatcher(hostDispatcher, Id); throw; }
                    EventHandler windowOnClosed = null;
                    windowOnClosed = (sender, args) =>
                    {
                        Log.InfoFormat("Browser {0} popup window closed", Id);
                        ((Window)sender).Closed -= windowOnClosed;
                        ReleaseDispatcher(hostDispatcher, Id);
                    };
                    _window.Closed += windowOnClosed;

                    if (_browserType == WebView2BrowserType.Popup)
                    {
                        _initTaskCompletionSource.TrySetResult(null);
                    }
                }
                catch (Exception ex)
                {
                    _initTaskCompletionSource.TrySetException(ex);
                }
            }));
        }
        catch (Exception ex)
        {
            _initTaskCompletionSource.TrySetException(ex);
        }
    }

    /// <summary>
    /// Popups get a visible, sized window in one attempt; other types get a hidden off-screen
    /// window, with retries.
    /// </summary>
    private Task<WebView2BrowserWindow> LoadBrowserWindow()
    {
        Log.InfoFormat("Browser {0} loading window", Id);
        return _browserType == WebView2BrowserType.Popup ?
                LoadPopupBrowserWindow() :
                LoadExternallyControlledBrowserWindow();
    }

    /// <summary>
    /// Retries ShowWebView2BrowserWindow until it returns a window or
    /// MaxWindowInitializationRetryAttempts attempts have failed, pausing 0.2 s after each failure.
    /// A success clears the remembered exception, so the last exception is rethrown only when all
    /// attempts fail. A disposed browser throws ObjectDisposedException inside the loop, which
    /// counts like any other failure.
    /// </summary>
    private async Task<WebView2BrowserWindow> LoadExternallyControlledBrowserWindow()
    {
        int retryAttempt = 0;
        WebView2BrowserWindow window = null;
        Exception exception = null;
        var stopwatch = Stopwatch.StartNew();
        while (window == null && retryAttempt < MaxWindowInitializationRetryAttempts)
        {
            try
            {
                if (_disposed == 1)
                {
                    throw new ObjectDisposedException(nameof(WebView2Browser));
                }
                window = await ShowWebView2BrowserWindow();
                exception = null;
            }
            catch (Exception e)
            {
                window = null;
                retryAttempt++;
                exception = e;
                await Task.Delay(TimeSpan.FromSeconds(0.2));
            }
        }

        stopwatch.Stop();

        if (exception != null)
        {
            Log.Info($"BrowserId = {Id} window is not created after {retryAttempt} retry-attempts, taken {stopwatch.Elapsed.TotalMilliseconds} milliseconds");
            throw exception;
        }
        else
        {
            Log.Info($"BrowserId = {Id} window is created with {retryAttempt} retry-attempts, taken {stopwatch.Elapsed.TotalMilliseconds} milliseconds");
            return window;
        }
    }

    /// <summary>
    /// Builds a borderless, zero-sized window at -10000,-10000 that is neither activated nor shown
    /// in the taskbar, so the WebView gets a real window that does not appear on screen. If
    /// preparing or navigating fails, handlers are detached and the window disposed before the
    /// error goes back to the retry loop.
    /// </summary>
    private async Task<WebView2BrowserWindow> ShowWebView2BrowserWindow()
    {
        var window = new WebView2BrowserWindow(false)
        {
            WindowStartupLocation = WindowStartupLocation.Manual,
            Left = -10000,
            Top = -10000,
            Width = 0,
            Height = 0,
            WindowStyle = WindowStyle.None,
            ShowInTaskbar = false,
            ShowActivated = false,
            ResizeMode = ResizeMode.NoResize,
        };

        try
        {
            await PrepareAndNavigate(window, _navigatingUrl);
        }
        catch (Exception)
        {
            UnSubscribeOnWindowEvents(window);
            UnSubscribeOnBrowserEvents();
            try
            {
                window.Dispose();
            }
            catch (Exception)
            {
                // suppress dispose errors on failed initialization, original error is more important
            }

            throw;
        }

        return window;
    }

    /// <summary>
    /// The order of steps matters. Window events are attached before Show so SourceInitialized can
    /// capture Hwnd. The initialization-completed handler is attached before InitializeWebView so
    /// it cannot be missed. Settings, cookies, the console domain and browser events are then set
    /// up on the ready CoreWebView2. Synapse scripts get a bounded wait and popup identity scripts
    /// are registered. Navigate runs last, so every document-created script applies to the first
    /// document.
    /// </summary>
    private async Task PrepareAndNavigate(WebView2BrowserWindow window, string url)
    {
        SubscribeOnWindowEvents(window);
        ShowBrowserWindow(window);
        window.WebView2Control.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;

        var hostSettings = _callbackAdaptor.GetHostSettings();
        await window.InitializeWebView(hostSettings);

        // With default dialogs off, WebView2 raises ScriptDialogOpening for script dialogs, and
        // OnScriptDialogOpening renders them through the dialog service.
        window.WebView2Control.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
        try
        {
            // Needed for AddHostObjectToScript in EnsureHostObjectsAsync; a failure is logged and
            // navigation continues.
            window.WebView2Control.CoreWebView2.Settings.AreHostObjectsAllowed = true;
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} failed to enable host objects", ex);
        }
        try
        {
            ApplyInitialCookiesToWebView(window.WebView2Control.CoreWebView2);
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} failed to apply initial cookies to WebView2", ex);
        }
        // Enables the DevTools Runtime domain so Runtime.consoleAPICalled events reach
        // OnConsoleAPICalled.
        await window.WebView2Control.CoreWebView2.CallDevToolsProtocolMethodAsync("Runtime.enable", "{}");
        SubscribeOnBrowserEvents(window);

        // Synapse bootstrap scripts were queued via AddScriptToExecuteOnDocumentCreatedAsync
        // during window init. Wait for the AddScriptToExecuteOnDocumentCreatedAsync calls
        // to issue and each script to run, bounded by a timeout so a hang can't block navigation.
        await WaitForSynapseRegistrationsAsync();

        // Registered as document-created scripts, so they run in every new document; the
        // window===window.top check keeps frames from taking the values. Both values are
        // JSON-encoded string literals.
        var popupWindowName = _popupWindowName;
        if (!string.IsNullOrEmpty(popupWindowName))
        {
            try
            {
                var nameJs = JsonConvert.SerializeObject(popupWindowName);
                await window.WebView2Control.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                    $"try{{if(window===window.top){{window.name={nameJs};}}}}catch(e){{}}");
                Log.InfoFormat("Browser {0} set popup window.name={1} before navigation", Id, popupWindowName);
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {Id} failed to set popup window.name", ex);
            }
        }

        var popupSelfChildCid = _popupSelfChildCid;
        if (!string.IsNullOrEmpty(popupSelfChildCid))
        {
            try
            {
                var cidJs = JsonConvert.SerializeObject(popupSelfChildCid);
                await window.WebView2Control.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                    $"try{{if(window===window.top){{window.__abSelfChildCid={cidJs};}}}}catch(e){{}}");
                Log.InfoFormat("Browser {0} set popup window.__abSelfChildCid={1} before navigation", Id, popupSelfChildCid);
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {Id} failed to set popup window.__abSelfChildCid", ex);
            }
        }

        Log.InfoFormat("NAVIGATE to {0}", url);
        window.WebView2Control.CoreWebView2.Navigate(url);
    }

    // Bounded wait for the Synapse bootstrap scripts and the bridge registrations.
    private async Task WaitForSynapseRegistrationsAsync()
    {
        try
        {
            var sw = Stopwatch.StartNew();
            // The two waits share one budget. If the bootstrap scripts take 3.2 s of the 5 s, the
            // bridge registrations get the remaining 1.8 s. If the first wait used all of it,
            // remaining is clamped to zero and the second wait ends at once.
            await AwaitWithTimeoutAsync(_synapseBootstrapReadyTcs.Task, SynapseRegistrationTimeout, "Synapse bootstrap scripts");
            var remaining = SynapseRegistrationTimeout - sw.Elapsed;
            if (remaining < TimeSpan.Zero) remaining = TimeSpan.Zero;
            // Only the concrete WebView2SynapseBridge exposes WhenRegistrationsComplete; with no
            // bridge there is nothing further to wait for.
            var typedBridge = _synapseBridge as WebView2SynapseBridge;
            var pending = typedBridge?.WhenRegistrationsComplete;
            if (pending != null && !pending.IsCompleted)
            {
                await AwaitWithTimeoutAsync(pending, remaining, "Synapse bridge registrations");
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} failed waiting for Synapse script registrations", ex);
        }
    }

    // Continue after timeout so hanging registration doesn't block navigation.
    private async Task AwaitWithTimeoutAsync(Task pending, TimeSpan timeout, string what)
    {
        // Never throws for a timeout; it only logs which wait ran out. A faulted pending task also
        // just ends the wait, because WhenAny returns it without rethrowing.
        if (pending == null || pending.IsCompleted) return;
        // ConfigureAwait(true) resumes on the UI thread, which the caller needs because it goes on
        // to use CoreWebView2.
        var winner = await Task.WhenAny(pending, Task.Delay(timeout)).ConfigureAwait(true);
        if (!ReferenceEquals(winner, pending))
        {
            Log.WarnFormat("Browser {0} timed out after {1}s waiting for {2}; navigating anyway",
                Id, timeout.TotalSeconds, what);
        }
    }

    /// <summary>
    /// Copies each System.Net cookie into the WebView2 cookie manager. An empty path becomes "/"
    /// and a null domain or value becomes empty. Expires is set only when it is neither
    /// DateTime.MinValue nor MaxValue; otherwise the cookie stays a session cookie. A cookie that
    /// fails is logged and the rest are still applied.
    /// </summary>
    private void ApplyInitialCookiesToWebView(CoreWebView2 core)
    {
        if (_initialCookies == null || core == null)
        {
            return;
        }

        var manager = core.CookieManager;
        foreach (Cookie cookie in _initialCookies)
        {
            try
            {
                string domain = cookie.Domain ?? string.Empty;
                string path = string.IsNullOrWhiteSpace(cookie.Path) ? "/" : cookie.Path;
                var webCookie = manager.CreateCookie(cookie.Name, cookie.Value ?? string.Empty, domain, path);
                webCookie.IsHttpOnly = cookie.HttpOnly;
                webCookie.IsSecure = cookie.Secure;
                if (cookie.Expires != DateTime.MinValue && cookie.Expires != DateTime.MaxValue)
                {
                    webCookie.Expires = cookie.Expires;
                }
                Log.Info(
                    $"Browser {Id} setting cookie '{cookie.Name}' for domain '{cookie.Domain}' path:{cookie.Path} Discard:{cookie.Discard} Expired:{cookie.Expired} HttpOnly:{cookie.HttpOnly} Secure:{cookie.Secure}");
                manager.AddOrUpdateCookie(webCookie);
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {Id} could not set cookie '{cookie?.Name}' for domain '{cookie?.Domain}'", ex);
            }
        }

        Log.Info($"Browser {Id} cookies set");
    }

    /// <summary>
    /// Loads the embedded icon. BitmapCacheOption.OnLoad decodes the image fully before the using
    /// block disposes the stream. Returns null on any error.
    /// </summary>
    public static ImageSource GetIcon()
    {
        try
        {
            var fileName = typeof(IWebView2Host).Namespace + ".LanriTia.ico";
            using (var stream = EmbeddedResourceHelper.GetFileStream(fileName))
            {
                var icon = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                return icon;
            }
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("Exception while creating BitmapImage", ex);
            return null;
        }
    }

    internal void SetPopupIcon(byte[] imageData)
    {
        _popupIconData = imageData;
    }

    /// <summary>
    /// Width and height fall back to the app defaults. Example: SetPopupBounds(null, 600, 10, null,
    /// 1024, 768) stores 1024 by 600 at left 10, with no top.
    /// </summary>
    internal void SetPopupBounds(int? width, int? height, int? left, int? top, int? appDefaultWidth, int? appDefaultHeight)
    {
        _popupRequestedWidth = width ?? appDefaultWidth;
        _popupRequestedHeight = height ?? appDefaultHeight;
        _popupRequestedLeft = left;
        _popupRequestedTop = top;
    }

    /// <summary>
    /// Uses the popup's own image data when ImageHelper can load it, else the embedded default
    /// icon.
    /// </summary>
    private ImageSource GetPopupIcon()
    {
        return ImageHelper.LoadImageOrDefault(_popupIconData) ?? GetIcon();
    }

    /// <summary>
    /// A missing size falls back to 1280 by 800. Left and top are written only when given, so an
    /// unset coordinate keeps the window's current value.
    /// </summary>
    private void ApplyPopupBounds(WebView2BrowserWindow window)
    {
        Log.DebugFormat(
            "Browser {0} - applying popup size/position (requested width={1}, height={2}, left={3}, top={4})",
            Id, _popupRequestedWidth, _popupRequestedHeight, _popupRequestedLeft, _popupRequestedTop);

        var width = _popupRequestedWidth ?? 1280;
        var height = _popupRequestedHeight ?? 800;
        window.Width = width;
        window.Height = height;
        if (_popupRequestedLeft.HasValue || _popupRequestedTop.HasValue)
        {
            if (_popupRequestedLeft.HasValue)
            {
                window.Left = _popupRequestedLeft.Value;
            }
            if (_popupRequestedTop.HasValue)
            {
                window.Top = _popupRequestedTop.Value;
            }
        }
    }

    /// <summary>
    /// Creates the popup minimized and inactive, prepares it and starts navigation. It then queues
    /// a step that restores the window to Normal, shows it in the taskbar and applies the bounds
    /// again. The queued step runs on _dispatcher after the current work, so the window is restored
    /// only after navigation has started.
    /// </summary>
    private async Task<WebView2BrowserWindow> LoadPopupBrowserWindow()
    {
        var icon = GetPopupIcon();
        var window = new WebView2BrowserWindow(true)
        {
            Title = DefaultTitle,
            Icon = icon,
            ShowActivated = false,
            ShowInTaskbar = false,
            WindowStyle = WindowStyle.None,
            WindowStartupLocation = WindowStartupLocation.Manual,
            WindowState = WindowState.Minimized,
        };
        window.SetTitleBarIcon(icon);
        ApplyPopupBounds(window);

        await PrepareAndNavigate(window, _navigatingUrl);

        _dispatcher.BeginInvoke(new Action(() =>
        {
            Log.InfoFormat("Browser {0} Show window", Id);
            window.ShowActivated = true;
            window.ShowInTaskbar = true;
            window.WindowState = WindowState.Normal;
            ApplyPopupBounds(window);
        })).Task.IgnoreAwait(Log, "Exception on delayed showing popup window");

        return window;
    }

    private void ShowBrowserWindow(WebView2BrowserWindow window)
    {
        Log.InfoFormat("Browser {0} Show window", Id);
        window.Show();
        Log.TraceFormat("Browser {0} successfully loaded", Id);
    }

    /// <summary>
    /// _lastKnownWindowState starts from the window's state here, so a popup created Minimized
    /// counts as restored when it later becomes Normal.
    /// </summary>
    private void SubscribeOnWindowEvents(WebView2BrowserWindow window)
    {
        window.SourceInitialized += OnSourceInitialized;
        window.Activated += OnWindowActivated;
        window.StateChanged += OnWindowStateChanged;
        _lastKnownWindowState = window.WindowState;
    }

    /// <summary>
    /// Attaches the navigation, auth, title, process, message, dialog, DOM, frame, console,
    /// download and new-window handlers. The Closed handler added here tears the browser down
    /// however the window closes, including through Dispose. It cancels a pending initialization,
    /// detaches handlers, disposes Synapse bridges, marks the browser closed, leaves the relay and
    /// raises OnClosed.
    /// </summary>
    private void SubscribeOnBrowserEvents(WebView2BrowserWindow window)
    {
        window.WebView2Control.CoreWebView2.BasicAuthenticationRequested += OnBasicAuthenticationRequested;
        window.WebView2Control.NavigationStarting += OnNavigationStarting;
        window.WebView2Control.NavigationCompleted += OnNavigationCompleted;
        window.WebView2Control.CoreWebView2.DocumentTitleChanged += OnDocumentTitleChanged;
        window.WebView2Control.CoreWebView2.ProcessFailed += CoreWebView2ProcessFailed;
        window.WebView2Control.WebMessageReceived += OnWebMessageReceived;
        window.WebView2Control.CoreWebView2.ScriptDialogOpening += OnScriptDialogOpening;
        window.WebView2Control.CoreWebView2.DOMContentLoaded += OnDOMContentLoaded;
        window.WebView2Control.CoreWebView2.FrameCreated += OnFrameCreated;
        _coreWebView2DevToolsProtocolEventReceiver = window.WebView2Control.CoreWebView2.GetDevToolsProtocolEventReceiver("Runtime.consoleAPICalled");

        {
            _downloadHandler = new WebView2DownloadHandler(_callbackAdaptor, Id);
            window.WebView2Control.CoreWebView2.DownloadStarting += _downloadHandler.OnDownloadStarting;
        }

        if (_coreWebView2DevToolsProtocolEventReceiver != null)
        {
            _coreWebView2DevToolsProtocolEventReceiver.DevToolsProtocolEventReceived += OnConsoleAPICalled;
        }

        // A handler set through SetNewWindowHandler after this point is not attached.
        if (_newWindowHandler != null)
        {
            window.WebView2Control.CoreWebView2.NewWindowRequested += _newWindowHandler.OnNewWindowRequested;
        }

        EventHandler onClosed = null;
        onClosed = (sender, args) =>
        {
            Log.InfoFormat("Browser {0} window closed: disposing the browser control", Id);
            window.Closed -= onClosed;

            // A window closing before the first successful navigation cancels the initialization
            // wait.
            if (!_initialized)
            {
                _initTaskCompletionSource.TrySetCanceled();
            }

            UnSubscribeOnBrowserEvents();

            DisposeSynapseBridges();

            _closed = true;
            CrossWindowMessageRelay.Instance.RemoveBrowser(Id);
            OnClosed(this);
        };
        window.Closed += onClosed;
    }

    /// <summary>
    /// Gives each new frame its own Synapse bridge, keyed by browser id and frame name, and
    /// releases it when the frame is destroyed. Two live frames with the same name share a key, so
    /// the second frame's bridge is not registered.
    /// </summary>
    private void OnFrameCreated(object sender, CoreWebView2FrameCreatedEventArgs e)
    {
        Log.DebugFormat($"Browser {Id} FrameCreated: Name={e.Frame.Name}");
        var contextId = new WebView2ContextId(Id, e.Frame.Name, false);
        InitializeFrameSynapse(contextId, e.Frame);

        EventHandler<object> frameDestroyed = null;
        frameDestroyed = (s, args) =>
        {
            e.Frame.Destroyed -= frameDestroyed;
            ReleaseFrameSynapse(contextId);
        };
        e.Frame.Destroyed += frameDestroyed;
    }

    /// <summary>
    /// Blocks the calling thread on bridge.Initialize, and errors are logged so the frame runs
    /// without a working bridge. TryAdd happens before Initialize, so a bridge whose Initialize
    /// failed stays in the map until its frame is destroyed.
    /// </summary>
    private void InitializeFrameSynapse(WebView2ContextId contextId, CoreWebView2Frame frame)
    {
        var options = CreateSynapseJsOptions();
        if (options == null)
        {
            Log.InfoFormat("Browser {0} Synapse initialization skipped for context {1} (disabled or not configured)", Id, contextId);
            return;
        }

        try
        {
            var bridge = new WebView2SynapseBridge(_window.WebView2Control.CoreWebView2, frame, options, _dispatcher, contextId);
            if (!_frameSynapseBridges.TryAdd(contextId, bridge))
            {
                Log.WarnFormat("Browser {0} Synapse bridge already exists for context {1}", Id, contextId);
                return;
            }
            bridge.Initialize().GetAwaiter().GetResult();
            Log.InfoFormat("Browser {0} Synapse bridge initialized for context {1}", Id, contextId);
        }
        catch (Exception ex)
        {
            Log.Error($"Browser {Id} failed to initialize Synapse bridge for context {contextId}", ex);
        }
    }

    /// <summary>
    /// TryRemove makes release single-shot per context, so frame destruction and browser teardown
    /// cannot dispose the same bridge twice. Disposal runs on the thread pool, off the UI thread.
    /// </summary>
    private void ReleaseFrameSynapse(WebView2ContextId contextId)
    {
        if (!_frameSynapseBridges.TryRemove(contextId, out var bridge) || bridge == null)
        {
            return;
        }

        _ = Task.Run(() =>
        {
            try
            {
                bridge.Dispose();
                Log.InfoFormat("Browser {0} Synapse bridge disposed for context {1}", Id, contextId);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {Id} failed to dispose Synapse bridge for context {contextId}", ex);
            }
        });
    }

    /// <summary>
    /// Single-shot: the Interlocked swap lets both the window Closed handler and Dispose call this.
    /// The main bridge is detached from the field before it is disposed on the thread pool. Then
    /// every frame bridge is released.
    /// </summary>
    private void DisposeSynapseBridges()
    {
        if (Interlocked.Exchange(ref _synapseBridgesDisposed, 1) != 0) return;

        var bridge = _synapseBridge;
        _synapseBridge = null;
        if (bridge != null)
        {
            var remaining = Interlocked.Decrement(ref _liveSynapseBridgeCount);
            var bridgeId = (bridge as WebView2SynapseBridge)?.InstanceId;
            _ = Task.Run(() =>
            {
                try
                {
                    bridge.Dispose();
                    Log.InfoFormat("[SynapseDiag] Browser {0} Synapse bridge #{1} disposed ({2} sibling Synapse browser(s) still live)",
                        Id, bridgeId, remaining);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("WebView2Browser {0} exception while disposing Synapse bridge #{1}", ex, Id, bridgeId);
                }
            });
        }

        foreach (var contextId in _frameSynapseBridges.Keys.ToList())
        {
            ReleaseFrameSynapse(contextId);
        }
    }

    /// <summary>
    /// Returns null unless Synapse is enabled and has an endpoint. The app instance id is read from
    /// the descriptor each time Synapse asks for it, not when the options are built. The action
    /// timeout comes from milliseconds in settings.
    /// </summary>
    private SynapseJsOptions? CreateSynapseJsOptions()
    {
        var hostSettings = _callbackAdaptor.GetHostSettings();
        var settings = hostSettings?.SynapseSettings;
        if (settings == null || !settings.Enable || string.IsNullOrEmpty(settings.Endpoint))
        {
            return null;
        }

        var options = new SynapseJsOptions(
            settings.Endpoint,
            settings.MetadataDirectory,
            () => Task.FromResult(_browserApplicationDescriptor?.AppInstanceId),
            null,
            TimeSpan.FromMilliseconds(settings.ActionTimeoutMs));

        return options;
    }

    /// <summary>
    /// Only logs the failure details; nothing here reloads the page or recreates the WebView.
    /// </summary>
    private void CoreWebView2ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
    {
        var message = "WebView2 Process Failed! " +
                      $"Kind: {e.ProcessFailedKind}, " +
                      $"Reason: {e.Reason}, " +
                      $"Exit Code: {e.ExitCode}, " +
                      "Process Description: " + e.ProcessDescription;
        Log.Error(message);
    }

    private void OnWebResourceRequestedBrowser(object sender, CoreWebView2WebResourceRequestedEventArgs e)
    {
        string uri = e.Request.Uri;
        string requestBody = string.Empty;

        if (e.Request?.Content is Stream contentStream)
        {
            using (StreamReader reader = new StreamReader(contentStream))
            {
                requestBody = reader.ReadToEnd();
            }
        }

        var currentTimestamp = DateTime.UtcNow;
        string formattedTimestamp = currentTimestamp.ToString("yyyy-MM-dd HH:mm:ss.fff");
        _ = "[" + formattedTimestamp + "] " + requestBody;
    }

    /// <summary>
    /// Forwards the raw Runtime.consoleAPICalled parameters JSON to the console logger at INFO
    /// level, with -1 as the line value.
    /// </summary>
    private void OnConsoleAPICalled(object sender, CoreWebView2DevToolsProtocolEventReceivedEventArgs e)
    {
        _consoleLogger.Log(Id, e.ParameterObjectAsJson, "console", -1, LogDataLevel.INFO);
    }

    public Task<BrowserApplicationDescriptor> GetApplicationDescriptor()
    {
        return _applicationDescriptorSource.Task;
    }

    /// <summary>
    /// On success it tags the user agent and queues host-object injection followed by Synapse
    /// initialization on the UI thread. It also registers the Plexus, log and find scheme handlers
    /// on the CoreWebView2. Synapse starts only after EnsureHostObjectsAsync has finished, so it
    /// can rely on the host object. A failed initialization only produces the debug line.
    /// </summary>
    private void CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        var webView = sender as WebView2;
        Log.DebugFormat($"Browser {Id} CoreWebView2InitializationCompleted: IsSuccess={e.IsSuccess}, ");
        if (e.IsSuccess)
        {
            _ = _callbackAdaptor.GetHostSettings();

            ApplyUserAgentMarker(webView);

            _dispatcher.BeginInvoke(new Action(async () =>
            {
                Log.DebugFormat($"BeginInvoke EnsureHostObjectsAsync");
                await EnsureHostObjectsAsync(webView);
                Log.DebugFormat($"BeginInvoke EnsureHostObjectsAsync completed");
                InitializeSynapse(webView);
            }));

            var plexusInteropSettings = _callbackAdaptor.GetHostSettings().InteropSettings;
            _plexusRegistrar = new WebView2PlexusSchemeRegistrar(plexusInteropSettings, _browserApplicationDescriptor);
            _plexusRegistrar.Register(webView.CoreWebView2);

            _logSchemeRegistrar = new WebView2LogSchemeRegistrar(Id, _consoleLogger);
            _logSchemeRegistrar.Register(webView.CoreWebView2);

            _findSchemeRegistrar = new WebView2FindSchemeRegistrar(Id);
            _findSchemeRegistrar.Register(webView.CoreWebView2);
        }
    }

    /// <summary>
    /// Idempotent: a user agent that already contains the marker is left alone, and an empty one
    /// becomes the marker alone. Errors are logged, never thrown.
    /// </summary>
    private void ApplyUserAgentMarker(WebView2? webView2)
    {
        try
        {
            var settings = webView2.CoreWebView2.Settings;
            var currentUa = settings.UserAgent;
            if (!string.IsNullOrEmpty(currentUa) && currentUa.Contains(UserAgentMarker))
            {
                return;
            }
            var newUa = string.IsNullOrEmpty(currentUa)
                ? UserAgentMarker
                : InsertTokenIntoPlatformBlock(currentUa, UserAgentMarker);
            settings.UserAgent = newUa;
            Log.InfoFormat("Browser {0} WebView2 UserAgent set to: {1}", Id, newUa);
        }
        catch (Exception ex)
        {
            Log.Error($"Browser {Id} Exception while applying UserAgent marker", ex);
        }
    }

    /// <summary>
    /// Inserts the token before the first ')'. Example: "Agent/1.0 (Windows; x64) Engine/2" becomes
    /// "Agent/1.0 (Windows; x64; TOKEN) Engine/2". Without a ')' the token is appended in a new
    /// parenthesized block: "UA" becomes "UA (TOKEN)".
    /// </summary>
    private static string InsertTokenIntoPlatformBlock(string userAgent, string token)
    {
        var closeParen = userAgent.IndexOf(')');
        if (closeParen < 0)
        {
            return userAgent + " (" + token + ")";
        }
        return userAgent.Substring(0, closeParen) + "; " + token + userAgent.Substring(closeParen);
    }

    /// <summary>
    /// Exposes WebView2HostObjectScript to page script and registers one document-created script.
    /// That script defines the ab_toolbar wrappers and includes all embedded JsInjection scripts;
    /// the web tracker is then attempted. The semaphore and _hostObjectAdded make this run once. On
    /// any error the flag stays false, the error is swallowed and a later call would try again.
    /// </summary>
    private async Task EnsureHostObjectsAsync(WebView2? webView2)
    {
        await _hostObjectSemaphore.WaitAsync();
        try
        {
            if (_hostObjectAdded)
            {
                return;
            }

            webView2!.CoreWebView2.AddHostObjectToScript(
                "WebView2HostObjectScript",
                _webView2HostObjectScript);

            // Alias ab_toolbar.X -> sync host-object method, wrapping async in Promise.
            var methods = typeof(WebView2HostObjectScript)
                .GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !(m.IsSpecialName));

            // Each public, non-accessor instance method declared on the host object class gets a
            // wrapper. Example: a method Foo returning Task becomes an async ab_toolbar.Foo that
            // awaits the async proxy hostObjects.WebView2HostObjectScript.Foo. A void or
            // value-returning method goes through hostObjects.sync instead, which blocks the page
            // until the host returns.
            var sb = new StringBuilder();
            // Assigns a global, so ab_toolbar is recreated in every new document.
            sb.Append("ab_toolbar = {};\n");
            foreach (var method in methods)
            {
                var returnType = method.ReturnType;
                if (typeof(Task).IsAssignableFrom(returnType))
                {
                    sb.Append("ab_toolbar." + method.Name + " = async function(...args) ")
                        .Append("{ return await chrome.webview.hostObjects.WebView2HostObjectScript.")
                        .Append(method.Name)
                        .Append(".apply(chrome.webview.hostObjects.WebView2HostObjectScript, args); }; \n");
                }
                else
                {
                    sb.Append("ab_toolbar." + method.Name + " = function(...args) ")
                        .Append("{ return chrome.webview.hostObjects.sync.WebView2HostObjectScript.")
                        .Append(method.Name)
                        .Append(".apply(chrome.webview.hostObjects.sync.WebView2HostObjectScript, args); }; \n");
                }
            }

            // for iframes source is about:blank and window.ab_toolbar will be undefined
            // make it available
            sb.Append("try { window.WebView2HostObjectScript = chrome.webview.hostObjects.sync.WebView2HostObjectScript; } catch (e) { /* host object not available in this frame */ }\n");

            var assembly = Assembly.GetExecutingAssembly();

            // Embedded resources whose names contain .JsInjection. and end in .js are appended
            // after the wrappers, so they can call ab_toolbar. They are appended in the order
            // GetManifestResourceNames returns them.
            var resourceNames = assembly
                .GetManifestResourceNames()
                .Where(name => name.Contains(".JsInjection.") && name.EndsWith(".js"));

            foreach (var resourceName in resourceNames)
            {
                using (Stream? stream = assembly.GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    string content = await reader.ReadToEndAsync();
                    sb.Append("\n");
                    sb.Append(content);
                    sb.Append("\n");
                }
            }

            // Document-created scripts run in documents created after registration, not in the
            // current one.
            await webView2!.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(sb.ToString());
            Log.Info("AddScriptToExecuteOnDocumentCreated");

            // Set only after registration succeeded, so the tracker below is attempted only after
            // a successful injection.
            _hostObjectAdded = true;

            await TryInjectWebTracker(webView2.CoreWebView2);
        }
        catch (InvalidOperationException)
        {
            return;
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            _hostObjectSemaphore.Release();
        }
    }

    /// <summary>
    /// On DOM-ready of each non-blank document it defines sendNSCommand, which forwards only
    /// resizeTo to window.external. It also runs the page's tbPostponedCommands if one is defined.
    /// Both go through ExecuteJavaScript, so they run only once _initialized is set.
    /// </summary>
    private void OnDOMContentLoaded(object? sender, CoreWebView2DOMContentLoadedEventArgs e)
    {
        var coreWebView2 = sender as CoreWebView2;
        if (coreWebView2 == null)
        {
            return;
        }

        if (coreWebView2.Source == AboutBlank)
        {
            return;
        }

        try
        {
            ExecuteJavaScript("CreateSendNsCommandFunction", @"
            function sendNSCommand(commandName, width, height)
            {
                if(commandName !== 'resizeTo') return;
                window.external.resizeTo(width, height);
            }
        ");
            ExecuteJavaScript("ExecuteTbPostponedCommands", @"
            try
            {
                if (typeof tbPostponedCommands === ""function"") {
                    tbPostponedCommands();
                }
            }
            catch(e)
            {
                window.external.reportError(e.message, document.url, -1)
            }

        ");
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("Browser {0} exception while executing java script on document load", ex, Id);
        }
    }

    /// <summary>
    /// about:blank titles are ignored. Popups show the title on their own window; other browsers
    /// pass it to the host through ChangeTitle. The update is queued on the UI thread.
    /// </summary>
    private void OnDocumentTitleChanged(object? sender, object e)
    {
        var coreWebView2 = sender as CoreWebView2;
        if (coreWebView2 == null)
        {
            return;
        }
        var title = coreWebView2.DocumentTitle;
        Log.InfoFormat("Browser {0} New title '{1}'", Id, title);

        if (title == AboutBlank)
        {
            return;
        }

        _dispatcher.BeginInvoke(new Action(() =>
        {
            try
            {
                Log.InfoFormat("Browser {0} New title '{1}'", Id, title);
                if (_browserType == WebView2BrowserType.Popup)
                {
                    _window!.Title = title;
                }
                else
                {
                    _callbackAdaptor.ChangeTitle(Id, title);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Browser {0} exception while changing title", ex, Id);
            }
        }));
    }

    /// <summary>
    /// Mirrors SubscribeOnBrowserEvents for the current _window. The download handler is disposed
    /// and cleared, so CancelDownload does nothing afterwards. ZoomFactorChanged is removed too,
    /// which is harmless when it was never attached.
    /// </summary>
    private void UnSubscribeOnBrowserEvents()
    {
        if (_window?.WebView2Control == null)
        {
            return;
        }

        _window.WebView2Control.CoreWebView2.BasicAuthenticationRequested -= OnBasicAuthenticationRequested;
        _window.WebView2Control.NavigationStarting -= OnNavigationStarting;
        _window.WebView2Control.NavigationCompleted -= OnNavigationCompleted;
        _window.WebView2Control.CoreWebView2.DocumentTitleChanged -= OnDocumentTitleChanged;
        _window.WebView2Control.CoreWebView2.ProcessFailed -= CoreWebView2ProcessFailed;
        _window.WebView2Control.WebMessageReceived -= OnWebMessageReceived;
        _window.WebView2Control.CoreWebView2.ScriptDialogOpening -= OnScriptDialogOpening;
        _window.WebView2Control.CoreWebView2.DOMContentLoaded -= OnDOMContentLoaded;
        _window.WebView2Control.ZoomFactorChanged -= OnZoomFactorChanged;
        _window.WebView2Control.CoreWebView2.FrameCreated -= OnFrameCreated;
        if (_newWindowHandler != null)
        {
            _window.WebView2Control.CoreWebView2.NewWindowRequested -= _newWindowHandler.OnNewWindowRequested;
        }
        if (_downloadHandler != null)
        {
            _window.WebView2Control.CoreWebView2.DownloadStarting -= _downloadHandler.OnDownloadStarting;
            _downloadHandler.Dispose();
            _downloadHandler = null;
        }
        if (_coreWebView2DevToolsProtocolEventReceiver != null)
        {
            _coreWebView2DevToolsProtocolEventReceiver.DevToolsProtocolEventReceived -= OnConsoleAPICalled;
        }
    }

    /// <summary>
    /// Stores the native handle once the window has one; the handler removes itself, so Hwnd is set
    /// once per window.
    /// </summary>
    private void OnSourceInitialized(object sender, EventArgs e)
    {
        var window = (Window)sender;
        window.SourceInitialized -= OnSourceInitialized;
        Hwnd = new WindowInteropHelper(window).Handle;
        Log.InfoFormat("Browser {0} window handle initialized: {1}", Id, Hwnd);
    }

    private void UnSubscribeOnWindowEvents(Window window)
    {
        window.SourceInitialized -= OnSourceInitialized;
        window.Activated -= OnWindowActivated;
        window.StateChanged -= OnWindowStateChanged;
    }

    /// <summary>
    /// Activation asks the host object script to stop flashing if that applies.
    /// </summary>
    private void OnWindowActivated(object? sender, EventArgs e)
    {
        try
        {
            _webView2HostObjectScript?.StopFlashingIfActiveOnHostFocus("Window.Activated");
        }
        catch (Exception ex)
        {
            Log.WarnFormat("Browser {0} failed handling window activation flashing stop", ex, Id);
        }
    }

    /// <summary>
    /// Only a change from Minimized to another state stops flashing: Minimized to Normal does,
    /// Normal to Maximized does not. The state is recorded on every change.
    /// </summary>
    private void OnWindowStateChanged(object? sender, EventArgs e)
    {
        try
        {
            if (sender is not Window window)
            {
                return;
            }

            var current = window.WindowState;
            var previous = _lastKnownWindowState;
            var wasMinimized = previous == WindowState.Minimized;
            _lastKnownWindowState = current;

            if (wasMinimized && current != WindowState.Minimized)
            {
                _webView2HostObjectScript?.StopFlashingIfActiveOnHostFocus("Window.StateChanged.MinimizedToRestored");
            }
        }
        catch (Exception ex)
        {
            Log.WarnFormat("Browser {0} failed handling window state change flashing stop", ex, Id);
        }
    }

    /// <summary>
    /// Ignored before the first successful navigation and after close. The navigation runs later on
    /// the UI thread, and errors are only logged.
    /// </summary>
    public void Navigate(string url)
    {
        if (_closed || !_initialized)
        {
            return;
        }

        _dispatcher?.BeginInvoke(new Action(() =>
        {
            try
            {
                _window!.WebView2Control.CoreWebView2.Navigate(url);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("WebView2Browser {0} exception while navigating to {1}", ex, Id, url);
            }
        }));
    }

    /// <summary>
    /// Same gating as Navigate; also used as the retry action of the load-failure views.
    /// </summary>
    public void Reload()
    {
        if (_closed || !_initialized)
        {
            return;
        }
        Log.InfoFormat("Browser {0} reloading", Id);
        _dispatcher?.BeginInvoke(new Action(() =>
        {
            try
            {
                _window!.WebView2Control.CoreWebView2.Reload();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("WebView2Browser {0} exception while reloading", ex, Id);
            }
        }));
    }

    /// <summary>
    /// Not gated on initialization; once the download handler has been released, nothing happens.
    /// </summary>
    public void CancelDownload(uint downloadId)
    {
        Log.InfoFormat("Browser {0} CancelDownload id={1}", Id, downloadId);
        _dispatcher?.BeginInvoke(new Action(() =>
        {
            try
            {
                _downloadHandler?.CancelDownload(downloadId);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Browser {0} exception while cancelling download {1}", ex, Id, downloadId);
            }
        }));
    }

    /// <summary>
    /// Only logs; it is passed as the support action of the load-failure views.
    /// </summary>
    public void OpenSupportContacts()
    {
        Log.WarnFormat("Browser {0} OpenSupportContacts is not supported in WebView2", Id);
    }

    /// <summary>
    /// Fire-and-forget: returns at once, runs the script later on the UI thread and only logs the
    /// outcome, so callers get no result or error. Dropped when closed or before the first
    /// successful navigation.
    /// </summary>
    public void ExecuteJavaScript(string name, string javaScript)
    {
        if (_closed || !_initialized)
        {
            return;
        }

        _dispatcher?.BeginInvoke(new Action(async () =>
        {
            try
            {
                await _window!.WebView2Control.ExecuteScriptAsync(javaScript);
                Log.Info($"WebView2Browser:{Id} successfully executed javascript {name}");
            }
            catch (Exception e)
            {
                Log.ErrorFormat($"WebView2Browser:{Id} exception while executing javascript {name} exception:{e}");
            }
        }));
    }

    /// <summary>
    /// True only after page script reported readiness for the current document, and only while the
    /// window and dispatcher exist.
    /// </summary>
    internal bool IsCrossWindowReady => _crossWindowDocumentReady && !_closed && _window != null && _dispatcher != null;

    /// <summary>
    /// Called from page script; tells the relay this browser can take messages now. Ignored after
    /// close.
    /// </summary>
    internal void MarkCrossWindowDocumentReady()
    {
        if (_closed) return;
        _crossWindowDocumentReady = true;
        Log.Info($"Browser {Id} cross-window document ready");
        CrossWindowMessageRelay.Instance.NotifyReady(Id);
    }

    /// <summary>
    /// Every argument becomes a JSON string literal, including dataJson, which reaches the page as
    /// text rather than as an object. A missing origin becomes "null", and a missing targetOrigin
    /// becomes "*", which turns off the origin check in ExecuteCrossWindowScript.
    /// </summary>
    internal void DeliverCrossWindowMessage(string from, string cid, string dataJson, string origin, string targetOrigin)
    {
        var fromJs = JsonConvert.SerializeObject(from ?? string.Empty);
        var cidJs = JsonConvert.SerializeObject(cid ?? string.Empty);
        var dataJs = JsonConvert.SerializeObject(dataJson ?? string.Empty);
        var originJs = JsonConvert.SerializeObject(origin ?? "null");
        var targetOriginJs = JsonConvert.SerializeObject(targetOrigin ?? "*");
        var script = $"try{{ if(window.__abCrossWindow){{ window.__abCrossWindow.deliver({fromJs},{cidJs},{dataJs},{originJs},{targetOriginJs}); }} }}catch(e){{}}";
        ExecuteCrossWindowScript(script, "message (" + from + ", cid=" + cid + ")", targetOrigin);
    }

    /// <summary>
    /// Peer-closed notices carry no target origin, so they go to whatever document is loaded.
    /// </summary>
    internal void NotifyCrossWindowPeerClosed(string from, string cid)
    {
        var fromJs = JsonConvert.SerializeObject(from ?? string.Empty);
        var cidJs = JsonConvert.SerializeObject(cid ?? string.Empty);
        var script = $"try{{ if(window.__abCrossWindow){{ window.__abCrossWindow.peerClosed({fromJs},{cidJs}); }} }}catch(e){{}}";
        ExecuteCrossWindowScript(script, "peer-closed (" + from + ", cid=" + cid + ")", null);
    }

    // Reads source synchronously on dispatcher; null until navigation committed.
    internal string? GetCurrentDocumentOrigin()
    {
        // Blocks the caller on dispatcher.Invoke when called from another thread.
        var dispatcher = _dispatcher;
        if (dispatcher == null || _closed) return null;

        Func<string?> read = () => _window?.WebView2Control?.CoreWebView2?.Source;
        try
        {
            return ToSerializedOrigin(dispatcher.CheckAccess() ? read() : dispatcher.Invoke(read));
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} failed to read current document origin", ex);
            return null;
        }
    }

    internal static string? ToSerializedOrigin(string? url)
    {
        if (string.IsNullOrEmpty(url))
            return null;

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            return null;

        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return "null";

        return uri.IsDefaultPort
            ? uri.Scheme + "://" + uri.IdnHost
            : uri.Scheme + "://" + uri.IdnHost + ":" + uri.Port;
    }

    /// <summary>
    /// The origin check runs on the UI thread just before execution, against the document loaded at
    /// that moment. A navigation between queuing and running therefore drops the message if the
    /// origin changed. The comparison ignores case, and an empty or "*" target skips it.
    /// </summary>
    private void ExecuteCrossWindowScript(string script, string what, string? targetOrigin)
    {
        if (_closed)
        {
            Log.Warn($"Browser {Id} DeliverCrossWindowMessage dropped: browser closed");
            return;
        }

        var dispatcher = _dispatcher;
        if (dispatcher == null)
        {
            Log.Warn($"Browser {Id} DeliverCrossWindowMessage dropped: no dispatcher");
            return;
        }

        dispatcher.BeginInvoke(new Action(async () =>
        {
            try
            {
                var webView = _window?.WebView2Control;
                if (webView == null)
                {
                    Log.Warn($"Browser {Id} DeliverCrossWindowMessage: no WebView2Control");
                    return;
                }
                if (!string.IsNullOrEmpty(targetOrigin) && targetOrigin != "*")
                {
                    var currentOrigin = ToSerializedOrigin(webView.CoreWebView2?.Source);
                    if (!string.Equals(currentOrigin, targetOrigin, StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Warn($"Browser {Id} cross-window {what} dropped: targetOrigin '{targetOrigin}' does not match '{currentOrigin}'");
                        return;
                    }
                }
                await webView.ExecuteScriptAsync(script);
                Log.Info($"Browser {Id} delivered cross-window {what}");
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {Id} DeliverCrossWindowMessage execution failed", ex);
            }
        }));
    }

    /// <summary>
    /// Tears down presently instantiated synapse and creates some other object.
    /// </summary>
    private void RecycleSynapse(WebView2? webView)
    {
        try
        {
            var old = _synapseBridge;
            var oldId = (old as WebView2SynapseBridge)?.InstanceId;
            Log.InfoFormat("[SynapseDiag] Browser {0} recycling Synapse bridge #{1} on navigation (closing previous document's connections)", Id, oldId);
            _synapseBridge = null;
            // Resetting the single-shot flag lets InitializeSynapse build a new bridge, which is
            // created before the old one is disposed. _synapseBootstrapRegistered stays set, so
            // the bootstrap scripts are not registered again; readiness is just signalled.
            Interlocked.Exchange(ref _synapseInitialized, 0);
            InitializeSynapse(webView);

            // Dispose the old bridge asynchronously.
            if (old != null)
            {
                // The live count is lowered here because the old bridge has left the field;
                // DisposeSynapseBridges only counts the bridge it finds there.
                Interlocked.Decrement(ref _liveSynapseBridgeCount);
                _ = Task.Run(() =>
                {
                    try
                    {
                        old.Dispose();
                        Log.InfoFormat("[SynapseDiag] Browser {0} old Synapse bridge #{1} disposed (async)", Id, oldId);
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"[SynapseDiag] Browser {Id} failed to dispose old Synapse bridge #{oldId} (async)", ex);
                    }
                });
            }
        }
        catch (Exception ex)
        {
            Log.Error($"Browser {Id} failed to recycle Synapse bridge on navigation", ex);
        }
    }

    /// <summary>
    /// Runs once per bridge lifetime through _synapseInitialized. When Synapse is disabled it
    /// completes the bootstrap wait at once. Otherwise it builds the main bridge, waits
    /// synchronously for its Initialize, and registers the bootstrap scripts. If that throws, the
    /// bootstrap wait is not completed here and a waiting PrepareAndNavigate ends on its timeout.
    /// </summary>
    private void InitializeSynapse(WebView2? webView)
    {
        if (Interlocked.Exchange(ref _synapseInitialized, 1) != 0)
        {
            Log.InfoFormat("[SynapseDiag] Browser {0} InitializeSynapse skipped (already initialized once)", Id);
            return;
        }

        var hostSettings = _callbackAdaptor.GetHostSettings();
        var settings = hostSettings?.SynapseSettings;
        Log.InfoFormat("[SynapseDiag] Browser {0} InitializeSynapse: settingsPresent={1}, enable={2}, endpoint='{3}', metadataDir='{4}'",
            Id, settings != null, settings?.Enable, settings?.Endpoint, settings?.MetadataDirectory);

        if (settings == null || !settings.Enable || string.IsNullOrEmpty(settings.Endpoint))
        {
            Log.InfoFormat("Browser {0} Synapse initialization skipped (disabled or not configured)", Id);
            _synapseBootstrapReadyTcs.TrySetResult(true);
            return;
        }

        try
        {
            var options = CreateSynapseJsOptions();

            _synapseBridge = new WebView2SynapseBridge(webView.CoreWebView2, options, _dispatcher);
            _synapseBridge.Initialize().GetAwaiter().GetResult();
            Interlocked.Increment(ref _liveSynapseBridgeCount);

            Log.InfoFormat("Browser {0} Synapse WebView2 bridge initialized", Id);

            PreInjectSynapseBootstrap(webView.CoreWebView2);
        }
        catch (Exception ex)
        {
            Log.Error($"Browser {Id} failed to initialize Synapse WebView2 bridge", ex);
        }
    }

    // Registers the Synapse bootstrap scripts up front, so they are loaded before
    // synapsejs callbacks call WebView2HostObjectScript#Execute.
    private void PreInjectSynapseBootstrap(CoreWebView2? coreWebView)
    {
        if (Interlocked.Exchange(ref _synapseBootstrapRegistered, 1) != 0)
        {
            // Registration already done on this CoreWebView2 — its
            // document-created scripts persist across navigations. Just signal readiness.
            Log.InfoFormat("[SynapseDiag] Browser {0} PreInjectSynapseBootstrap skipped (already registered; document-created scripts persist across navigations)", Id);
            _synapseBootstrapReadyTcs.TrySetResult(true);
            return;
        }

        try
        {
            // Resources come from the assembly that defines SynapseJsOptions, in this fixed order,
            // so the preconfig script runs before the messaging script. Each one is the first
            // resource ending with the suffix, ignoring case; a missing one is skipped with a
            // warning.
            var syncAssembly = typeof(SynapseJsOptions).Assembly;
            var resourceNames = syncAssembly.GetManifestResourceNames();
            string[] suffixes = new[] { "messaging.preconfig.js", "messaging.js" };
            var scripts = new List<KeyValuePair<string, string>>();
            foreach (var suffix in suffixes)
            {
                var resourceName = resourceNames.FirstOrDefault(r => r.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
                if (resourceName == null)
                {
                    Log.WarnFormat("[SynapseDiag] Browser {0} PreInjectSynapseBootstrap: resource '{1}' not found in {2}",
                        Id, suffix, syncAssembly.GetName().Name);
                    continue;
                }
                using (var stream = syncAssembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        Log.WarnFormat("[SynapseDiag] Browser {0} PreInjectSynapseBootstrap: stream null for '{1}'",
                            Id, resourceName);
                        continue;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        scripts.Add(new KeyValuePair<string, string>(suffix, reader.ReadToEnd()));
                    }
                }
            }

            // Script text is read on the calling thread, while registration and execution are
            // queued on the UI thread. Readiness is signalled after the loop, whether or not each
            // script succeeded.
            _dispatcher.BeginInvoke(new Action(async () =>
            {
                // Remove previously registered bootstrap scripts before registering new ones,
                // so they are not run twice.
                RemoveSynapseBootstrapScripts(coreWebView);

                foreach (var entry in scripts)
                {
                    try
                    {
                        var id = await coreWebView.AddScriptToExecuteOnDocumentCreatedAsync(entry.Value);
                        _synapseBootstrapScriptIds.Add(id);

                        // Document-created scripts only run on future navigations;
                        // also execute the script on the current document.
                        await coreWebView.ExecuteScriptAsync(entry.Value);
                        Log.InfoFormat("[SynapseDiag] Browser {0} Pre-injected Synapse bootstrap '{1}' (len={2})",
                            Id, entry.Key, entry.Value.Length);
                    }
                    catch (Exception exScript)
                    {
                        Log.Warn($"[SynapseDiag] Browser {Id} failed to pre-inject '{entry.Key}'", exScript);
                    }
                }

                _synapseBootstrapReadyTcs.TrySetResult(true);
            }));
        }
        catch (Exception ex)
        {
            Log.Error($"[SynapseDiag] Browser {Id} PreInjectSynapseBootstrap failed", ex);
            // Unblock waiters even on failure — Synapse just won't work this session
            _synapseBootstrapReadyTcs.TrySetResult(true);
        }
    }

    /// <summary>
    /// Runs on the UI thread. Removal failures are logged, and the id list is cleared afterwards
    /// either way.
    /// </summary>
    private void RemoveSynapseBootstrapScripts(CoreWebView2? coreWebView)
    {
        foreach (var id in _synapseBootstrapScriptIds)
        {
            try
            {
                coreWebView.RemoveScriptToExecuteOnDocumentCreated(id);
            }
            catch (Exception ex)
            {
                Log.Warn($"[SynapseDiag] Browser {Id} failed to remove Synapse bootstrap script '{id}'", ex);
            }
        }
        if (_synapseBootstrapScriptIds.Count > 0)
        {
            Log.InfoFormat("[SynapseDiag] Browser {0} removed {1} previous Synapse bootstrap script(s)", Id, _synapseBootstrapScriptIds.Count);
        }
        _synapseBootstrapScriptIds.Clear();
    }

    /// <summary>
    /// Like ExecuteJavaScript, but the script task is not awaited. The log line therefore marks
    /// dispatch rather than completion, and errors from the script task are not logged here.
    /// </summary>
    public void ExecuteJavaScriptAsync(string name, string javaScript)
    {
        if (_closed || !_initialized)
        {
            return;
        }

        _dispatcher?.BeginInvoke(new Action(() =>
        {
            try
            {
                _window!.WebView2Control.ExecuteScriptAsync(javaScript);
                Log.Info($"WebView2Browser:{Id} ExecuteJavaScriptAsync {name}");
            }
            catch (Exception e)
            {
                Log.ErrorFormat($"WebView2Browser:{Id} exception while executing javascript {name} exception:{e}");
            }
        }));
    }

    /// <summary>
    /// Registers a document-created script that loads the tracker from trackerPath into the
    /// top-level document's head, or body, and configures it once loaded. Only the first call
    /// proceeds. Example: --toolbar.isInternal=TRUE, --toolbar.environment=QA and
    /// --toolbar.location=EU give setEnvironment("qa", "int", "eu"). A missing or other isInternal
    /// value gives "ext".
    /// </summary>
    public async Task InitializeWebTracker(CoreWebView2 coreWebView2, string trackerPath, string appKey)
    {
        if (Interlocked.Exchange(ref _trackerInjectionFlag, 1) != 0)
        {
            return; // in case of tracker initialize invoked multiple times or CoreWebView2InitializationCompleted triggered multiple times
        }

        if (string.IsNullOrWhiteSpace(trackerPath))
        {
            Log.Warn($"Browser {Id} InitializeWebTracker: tracker path is empty, skipping injection");
            return;
        }

        Log.Info($"Browser {Id} web tracker injecting");

        // Resolve location and insideness from the command-line toggles
        // (--toolbar.isInternal=true|false, --toolbar.environment=<name>, --toolbar.location=<name>).
        var isInternalRaw = _trackerCommandLineParser.GetCommandLineArgumentValue("toolbar.isInternal");
        var isInternal = !string.IsNullOrWhiteSpace(isInternalRaw) && isInternalRaw.Equals("true", StringComparison.OrdinalIgnoreCase);
        string insidenessKey = isInternal ? "INT" : "EXT";
        string environment = _trackerCommandLineParser.GetCommandLineArgumentValue("toolbar.environment") ?? string.Empty;
        string location = _trackerCommandLineParser.GetCommandLineArgumentValue("toolbar.location") ?? string.Empty;

        // The script waits for DOMContentLoaded while the document is still loading, since head or
        // body may not exist yet. onload is assigned before src, so configuration runs after the
        // tracker script loads.
        string setWebToolTrackerScript = $@"
                (function() {{
                    function initializeTracker() {{
                        if(window !== window.top) return;
                        var target = document.getElementsByTagName('head')[0] || document.getElementsByTagName('body')[0];
                        if (target) {{
                            console.log('[WebTracker] initializing');
                            var aba_web_tracker_script = document.createElement('script');
                            target.appendChild(aba_web_tracker_script);
                            aba_web_tracker_script.onload = function () {{
                                autobahn_analytics.trackerConfig({{ appKey: {JsonConvert.SerializeObject(appKey ?? string.Empty)} }});
                                autobahn_analytics.setEnvironment({JsonConvert.SerializeObject(environment.ToLower())}, '{insidenessKey.ToLower()}', {JsonConvert.SerializeObject(location.ToLower())});
                                console.log('[WebTracker] configured');
                            }};
                            aba_web_tracker_script.setAttribute('src', {JsonConvert.SerializeObject(trackerPath)});
                        }} else {{
                            console.warn('[WebTracker] no head/body target found');
                        }}
                    }}
                    if (document.readyState === 'loading') {{
                        document.addEventListener('DOMContentLoaded', initializeTracker);
                    }} else {{
                        initializeTracker();
                    }}
                }})();";

        var scriptId = await coreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(setWebToolTrackerScript);

        Log.Info($"Browser {Id} web tracker registered (scriptId={scriptId}) with location '{environment}{insidenessKey}{location}' and appKey '{appKey}'");
    }

    /// <summary>
    /// Records the layout as the pending operation under _magnetoLock and sends it only when the
    /// page is connected. Otherwise ReplayPendingMagnetoLayout sends it on magneto.connected. The
    /// pending operation is never cleared, so each reconnect after a navigation replays the latest
    /// one.
    /// </summary>
    public void MagnetoSetLayout(string contentState)
    {
        Log.Info($"Browser {Id} MagnetoSetLayout called with \"{StringHelper.TruncateLongString(contentState, 30)}\"");

        if (_closed || !_initialized)
        {
            Log.Warn($"Browser {Id} MagnetoSetLayout skipped: not initialized or closed");
            return;
        }

        bool connected;
        lock (_magnetoLock)
        {
            _magnetoInitialLayoutApplied = true;
            _magnetoHasPendingLayout = true;
            _magnetoPendingIsDefault = false;
            _magnetoPendingContent = contentState;
            connected = _magnetoConnected;
        }

        if (!connected)
        {
            Log.Info($"Browser {Id} MagnetoSetLayout deferred: app not connected yet, will replay on connect");
            return;
        }

        ExecuteMagnetoSetLayout(contentState);
    }

    /// <summary>
    /// Same flow as MagnetoSetLayout, for the default layout. With skipIfAlreadyExists it does
    /// nothing once any layout was recorded, so a popup's automatic default after navigation is
    /// skipped if MagnetoSetLayout ran earlier.
    /// </summary>
    public void MagnetoSetDefaultLayout(bool skipIfAlreadyExists)
    {
        Log.Info($"Browser {Id} MagnetoSetDefaultLayout called with skipIfAlreadyExists={skipIfAlreadyExists}");

        if (_closed || !_initialized)
        {
            Log.Warn($"Browser {Id} MagnetoSetDefaultLayout skipped: not initialized or closed");
            return;
        }

        bool connected;
        lock (_magnetoLock)
        {
            if (skipIfAlreadyExists && _magnetoInitialLayoutApplied)
            {
                Log.Info($"Browser {Id} MagnetoSetDefaultLayout skipped: an initial layout was already applied and skipIfAlreadyExists=true");
                return;
            }

            _magnetoInitialLayoutApplied = true;
            _magnetoHasPendingLayout = true;
            _magnetoPendingIsDefault = true;
            _magnetoPendingContent = null;
            connected = _magnetoConnected;
        }

        if (!connected)
        {
            Log.Info($"Browser {Id} MagnetoSetDefaultLayout deferred: app not connected yet, will replay on connect");
            return;
        }

        ExecuteMagnetoSetDefaultLayout();
    }

    /// <summary>
    /// The content goes in as a JSON string literal; null content is sent as an empty string.
    /// </summary>
    private void ExecuteMagnetoSetLayout(string contentState)
    {
        var contentStateEncoded = JsonConvert.SerializeObject(contentState ?? string.Empty);
        if (string.IsNullOrWhiteSpace(contentStateEncoded))
        {
            return;
        }

        var script = $@"
                (function(){{
                    try {{
                      var s = window.__ab_magneto;
                      if (s && typeof s.setLayout === 'function') {{ s.setLayout({contentStateEncoded}); }}
                    }} catch(e) {{}}
                }})();";

        ExecuteJavaScript("MagnetoSetLayout", script);
    }

    /// <summary>
    /// Calls setDefaultLayout on window.__ab_magneto if present; errors stay inside the page.
    /// </summary>
    private void ExecuteMagnetoSetDefaultLayout()
    {
        var script = $@"
                (function(){{
                    try {{
                      var s = window.__ab_magneto;
                      if (s && typeof s.setDefaultLayout === 'function') {{ s.setDefaultLayout(); }}
                    }} catch(e) {{}}
                }})();";

        ExecuteJavaScript("MagnetoSetDefaultLayout", script);
    }

    /// <summary>
    /// Called on each top-level navigation start, so the new document must send magneto.connected
    /// again before layouts are sent.
    /// </summary>
    private void ClearMagnetoContentJsCallbacks()
    {
        if (!_magnetoConnected) return;
        Log.Info($"Browser {Id} clearing magneto JS callbacks on navigation; layout op will be replayed on reconnect");
        _magnetoConnected = false;
    }

    /// <summary>
    /// Copies the pending state under the lock and sends it outside, so the lock is never held
    /// across ExecuteJavaScript.
    /// </summary>
    private void ReplayPendingMagnetoLayout()
    {
        bool hasPending;
        bool isDefault;
        string content;
        lock (_magnetoLock)
        {
            hasPending = _magnetoHasPendingLayout;
            isDefault = _magnetoPendingIsDefault;
            content = _magnetoPendingContent;
        }

        if (!hasPending)
        {
            return;
        }

        if (isDefault)
        {
            Log.Info($"Browser {Id} replaying deferred MagnetoSetDefaultLayout on connect");
            ExecuteMagnetoSetDefaultLayout();
        }
        else
        {
            Log.Info($"Browser {Id} replaying deferred MagnetoSetLayout on connect content:{StringHelper.TruncateLongString(content, 30)}");
            ExecuteMagnetoSetLayout(content);
        }
    }

    /// <summary>
    /// Sends a getLayout request tagged with a fresh id, then waits up to MagnetoGetLayoutTimeout
    /// for OnWebMessageReceived to store the reply under that id. The page replies with a null
    /// layout when it has no getLayout or the call fails, and that yields Failed. The entry is
    /// removed on every exit path.
    /// </summary>
    public async Task<GetLayoutResponse> MagnetoGetLayout()
    {
        if (_closed || !_initialized)
        {
            Log.Warn($"Browser {Id} MagnetoGetLayout skipped: not initialized or closed");
            return GetLayoutResponse.Failed;
        }

        if (!_magnetoConnected)
        {
            Log.Info($"Browser {Id} MagnetoGetLayout failed: not connected");
            return GetLayoutResponse.Failed;
        }

        // Format "N" gives 32 hex digits without dashes, a plain token inside the JavaScript
        // string.
        var messageId = Guid.NewGuid().ToString("N");
        var messageIdEncoded = JsonConvert.SerializeObject(messageId);

        var script = $@"
                (function(){{
                  try {{
                    var s = window.__ab_magneto;
                    if (!s || typeof s.getLayout !== 'function') {{
                      chrome.webview.postMessage(JSON.stringify({{ type:'magneto.getLayoutResponse', id:{messageIdEncoded}, layout:null }}));
                      return;
                    }}
                    s.getLayout(function(layout){{
                      try {{
                        chrome.webview.postMessage(JSON.stringify({{ type:'magneto.getLayoutResponse', id:{messageIdEncoded}, layout: layout }}));
                      }} catch(_){{
                        chrome.webview.postMessage(JSON.stringify({{ type:'magneto.getLayoutResponse', id:{messageIdEncoded}, layout:null }}));
                      }}
                    }});
                  }} catch(e) {{
                    try {{ chrome.webview.postMessage(JSON.stringify({{ type:'magneto.getLayoutResponse', id:{messageIdEncoded}, layout:null }})); }} catch(_){{}}
                  }}
                }})();";

        try
        {
            // ExecuteJavaScript only queues the script, so this catch sees only errors raised
            // before queuing.
            ExecuteJavaScript("MagnetoGetLayout", script);
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} MagnetoGetLayout: ExecuteScript failed", ex);
            return GetLayoutResponse.Failed;
        }

        var waitTask = _magnetoLayoutResponses.GetValue(messageId);
        var winner = await Task.WhenAny(waitTask, Task.Delay(MagnetoGetLayoutTimeout));
        if (!ReferenceEquals(winner, waitTask))
        {
            Log.Warn($"Browser {Id} MagnetoGetLayout timeout");
            _magnetoLayoutResponses.RemoveValue(messageId);
            return GetLayoutResponse.Failed;
        }

        string layout;
        try
        {
            layout = await waitTask;
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} MagnetoGetLayout await failed", ex);
            _magnetoLayoutResponses.RemoveValue(messageId);
            return GetLayoutResponse.Failed;
        }

        _magnetoLayoutResponses.RemoveValue(messageId);

        return layout != null ? GetLayoutResponse.CreateSuccess(layout) : GetLayoutResponse.Failed;
    }

    /// <summary>
    /// Stops flashing first, then activates the window through ApplyWindowAction.
    /// </summary>
    public void BringToFront()
    {
        Log.InfoFormat("Browser {0} bringing window to front", Id);
        _webView2HostObjectScript?.StopFlashingIfActiveOnHostFocus("BringToFront");
        ApplyWindowAction(NativeWindowUtil.ActivateWindow, id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.Activate));
    }

    public void CloseApp()
    {
        Log.InfoFormat("Browser {0} close app", Id);
        ApplyWindowAction(NativeWindowUtil.CloseApp, id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.CloseApp));
    }

    /// <summary>
    /// Popups act on their own window handle on the UI thread, and skip a window that has no handle
    /// yet. Other types ask the host to act for their Id.
    /// </summary>
    private void ApplyWindowAction(Action<IntPtr> nativeAction, Action<int> callbackAction)
    {
        if (_browserType == WebView2BrowserType.Popup)
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var hwnd = new WindowInteropHelper(_window!).Handle;
                    if (hwnd == IntPtr.Zero)
                    {
                        return;
                    }

                    nativeAction(hwnd);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Browser {0} exception while applying window action", ex, Id);
                }
            }));
        }
        else
        {
            callbackAction(Id);
        }
    }

    public void Minimize()
    {
        Log.InfoFormat("Browser {0} Minimize window", Id);
        ApplyWindowAction(NativeWindowUtil.Minimize, id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.Minimize));
    }

    public void Maximize()
    {
        Log.InfoFormat("Browser {0} Maximize window", Id);
        ApplyWindowAction(NativeWindowUtil.Maximize, id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.Maximize));
    }

    /// <summary>
    /// Changes zoom on the UI thread, then tells the page the new factor.
    /// </summary>
    public void ZoomIncrease()
    {
        Log.InfoFormat("Browser {0} zooming in", Id);
        _dispatcher?.BeginInvoke(new Action(() =>
        {
            _zoomHandler.IncreaseZoom(WebView2Control);
            NotifyZoomChangedFromControl();
        }));
    }

    public void ZoomDecrease()
    {
        Log.InfoFormat("Browser {0} ZoomDecrease ", Id);
        _dispatcher?.BeginInvoke(new Action(() =>
        {
            _zoomHandler.DecreaseZoom(WebView2Control);
            NotifyZoomChangedFromControl();
        }));
    }

    public void ResetZoom()
    {
        Log.InfoFormat("Browser {0} ResetZoom", Id);
        _dispatcher?.BeginInvoke(new Action(() =>
        {
            _zoomHandler.ResetZoom(WebView2Control);
            NotifyZoomChangedFromControl();
        }));
    }

    /// <summary>
    /// Reads ZoomFactor on the caller's thread, which for the zoom methods is the UI thread, then
    /// queues the notice with an invariant-culture number.
    /// </summary>
    private void NotifyZoomChangedFromControl()
    {
        if (_closed || !_initialized) return;
        if (WebView2Control == null) return;
        var zoom = WebView2Control.ZoomFactor;
        var js = $"if (window.ab_toolbar && typeof ab_toolbar._notifyZoomChanged === 'function') {{ ab_toolbar._notifyZoomChanged({zoom.ToString(CultureInfo.InvariantCulture)}); }}";
        _dispatcher?.BeginInvoke(new Action(async () =>
        {
            try
            {
                await WebView2Control.ExecuteScriptAsync(js);
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {Id} NotifyZoomChangedFromControl failed", ex);
            }
        }));
    }

    /// <summary>
    /// Runs on the calling thread, not through the dispatcher.
    /// </summary>
    public void DisableZoomHandling()
    {
        Log.InfoFormat("Browser {0} DisableZoomHandling", Id);
        _zoomHandler.DisableZoomHandling(WebView2Control);
    }

    public void EnableZoomHandling()
    {
        Log.InfoFormat("Browser {0} EnableZoomHandling", Id);
        _zoomHandler.EnableZoomHandling(WebView2Control);
    }

    public void CopyToClipboard(string message)
    {
        Log.InfoFormat("Browser {0} copied {1} to clipboard", Id, message);
        Clipboard.SetText(message);
    }

    /// <summary>
    /// Returns true when the caller can close at once: already closed or disposed, a close already
    /// running, or no dispatcher yet. Returns false when closing was started on the UI thread. The
    /// queued step prepares onbeforeunload handling, releases _closingInProgress and calls
    /// CloseBrowser.
    /// </summary>
    public bool TryClose()
    {
        Log.InfoFormat("Browser {0} TryClose", Id);
        if (_closed || _disposed == 1)
        {
            Log.WarnFormat("Browser {0} TryClose invoked when browser is already closed/disposed. Closing immediately...", Id);
            return true;
        }

        if (Interlocked.Exchange(ref _closingInProgress, 1) == 1)
        {
            Log.WarnFormat("Browser {0} TryClose invoked when closing is already in progress. Closing the window immediately...", Id);
            return true;
        }

        var dispatcher = _dispatcher;
        if (dispatcher == null)
        {
            Log.WarnFormat("Browser {0} TryClose invoked before dispatcher was created. Closing immediately...", Id);
            Interlocked.Exchange(ref _closingInProgress, 0);
            return true;
        }

        dispatcher.BeginInvoke(new Action(() =>
        {
            try
            {
                // With dialogs disabled, onbeforeunload is wrapped so the page's handler and the
                // listeners collected by HookOnBeforeUnloadListeners all run. Any prompt value is
                // dropped and reported through onBeforeUnloadDialogSuppressed, and the original
                // handler is restored after one call.
                if (_disableOnBeforeUnloadDialogs)
                {
                    ExecuteJavaScript(
                        "ApplyOnBeforeUnloadListeners", @"
            (function () {
                try
                {
                    var curOnBeforeUnload = window.onbeforeunload;
                    window.onbeforeunload = function(evt) {
                        var result = undefined;
                        if (curOnBeforeUnload) {
                            result = curOnBeforeUnload(evt);
                        }
                        if (window.attachedOnBeforeUnloadListeners) {
                            for (var i=0; i<window.attachedOnBeforeUnloadListeners.length; i++) {
                                result = window.attachedOnBeforeUnloadListeners[i](evt) || result;
                            }
                        }
                        window.onbeforeunload = curOnBeforeUnload;
                        if (result) {
                            window.external.onBeforeUnloadDialogSuppressed();
                            result = undefined
                        }
                        return result;
                    }
                }
                catch(e)
                {
                    window.external.reportError(e.message, document.url, -1);
                }
            })();");
                }
                else if (_browserType != WebView2BrowserType.Popup)
                {
                    // For non-popups without suppression, a delayed check registers an
                    // onbeforeunload-dialog-shown MIS event after one second unless
                    // _closeConfirmed is true.
                    _timedTaskFactory.Delay(OnBeforeUnloadHeuristicTimeout)
                        .ContinueWith(t =>
                        {
                            if (!_closeConfirmed)
                            {
                                _callbackAdaptor.RegisterMisEvent(Id, new WebBrowserMisEventDto
                                {
                                    Type = "onbeforeunload-dialog-shown",
                                });
                            }
                        }, TaskScheduler.Default)
                        .IgnoreAwait(Log, "Exception while registering MIS event");
                }

                _closeConfirmed = true;
                // OnBeforeUnloadCompleted will not be raised if suppressed, so release flag here too
                Interlocked.Exchange(ref _closingInProgress, 0);
                CloseBrowser();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Browser {0} exception while initiating close", ex, Id);
                Interlocked.Exchange(ref _closingInProgress, 0);
            }
        }));

        return false;
    }

    /// <summary>
    /// Called from page script after beforeunload handling; it releases the closing flag so
    /// TryClose can start another close.
    /// </summary>
    public void OnBeforeUnloadCompleted()
    {
        Log.InfoFormat("Browser {0} OnBeforeUnloadCompleted", Id);
        Interlocked.Exchange(ref _closingInProgress, 0);
    }

    /// <summary>
    /// Reports that the page asked for a beforeunload prompt that was suppressed; popups report
    /// nothing.
    /// </summary>
    public void OnBeforeUnloadDialogSuppressed()
    {
        Log.InfoFormat("Browser {0} OnBeforeUnloadDialogSuppressed", Id);
        if (_browserType == WebView2BrowserType.Popup)
        {
            return;
        }

        _callbackAdaptor.RegisterMisEvent(Id, new WebBrowserMisEventDto
        {
            Type = "onbeforeunload-dialog-subdue",
        });
    }

    /// <summary>
    /// Single-shot. It cancels the popup watchdog, marks the browser closed, disposes Synapse
    /// bridges and leaves the relay at once, then closes and disposes the window on the UI thread.
    /// Closing the window raises its Closed handlers, which release the dispatcher and raise
    /// OnClosed.
    /// </summary>
    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;

        // Cancel and discard pending popup navigation watchdog before closing the window.
        var previousCts = Interlocked.Exchange(ref _popupNavigationWatchdogCts, null);
        previousCts?.Cancel();
        previousCts?.Dispose();

        _closed = true;

        DisposeSynapseBridges();
        CrossWindowMessageRelay.Instance.RemoveBrowser(Id);

        _dispatcher?.BeginInvoke(new Action(() =>
        {
            try
            {
                var window = _window;
                // Cleared before Close, so code running while the window closes sees no window.
                _window = null;
                window?.Close();
                window?.Dispose();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("WebView2Browser {0} exception while disposing", ex, Id);
            }
        }));
    }

    private string formatCompleteHTML(string html)
    {
        return $@"<html>
                <head>        
                    <style>
                        body {{ font-family: sans-serif; background-color: #f0f0f0; }}
                        h1 {{ color: #333; }}
                        p {{ color: #666; }}
                    </style>
                </head>
                <body>{html}
                    
                </body>
                </html>";
    }

    /// <summary>
    /// For a new, non-redirected navigation it clears cross-window readiness. For a real URL it
    /// also clears menu items on the thread pool, drops the Magneto connection, recycles a Synapse
    /// bridge that has created contexts, and records the URL. For popups, every non-blank start,
    /// redirects included, restarts the watchdog with a fresh timeout.
    /// </summary>
    private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        Log.Info($"OnNavigationStarting NavigationId:{e.NavigationId}");
        if (!e.IsRedirected)
        {
            _crossWindowDocumentReady = false;
            if (e.Uri == AboutBlank)
            {
                return;
            }
            var hostScript = _webView2HostObjectScript;
            if (hostScript != null)
            {
                Task.Run(() => hostScript.ClearMenuItems());
            }

            ClearMagnetoContentJsCallbacks();

            // Recycle the Synapse bridge only once it has created contexts.
            var currentSynapse = _synapseBridge as WebView2SynapseBridge;
            if (currentSynapse?.HasCreatedContexts ?? false)
            {
                if (sender is WebView2 webView)
                {
                    RecycleSynapse(webView);
                }
                else
                {
                    Log.WarnFormat("[SynapseDiag] Browser {0} cannot recycle Synapse bridge on navigation: sender is not a WebView2 control", Id);
                }
            }

            _navigatingUrl = e.Uri;
        }

        if (_browserType != WebView2BrowserType.Popup || e.Uri == AboutBlank)
        {
            return;
        }

        // Each start bumps the epoch and swaps in a new token source, cancelling the previous
        // watchdog. Example: navigation A starts at 0 s (epoch 1), and B starts at 10 s (epoch 2)
        // and cancels A. If B never succeeds, its watchdog fires at 40 s.
        Interlocked.Exchange(ref _latestPopupNavigationId, (long)e.NavigationId);
        var watchdogEpoch = Interlocked.Increment(ref _latestPopupNavigationEpoch);
        _latestPopupNavigationCompleted = false;

        var previousCts = Interlocked.Exchange(ref _popupNavigationWatchdogCts, new CancellationTokenSource());
        previousCts?.Cancel();
        previousCts?.Dispose();
        var watchdogToken = _popupNavigationWatchdogCts.Token;

        async Task PopupNavigationWatchdogAsync()
        {
            try
            {
                // Cancellation makes Task.Delay throw TaskCanceledException, which is caught
                // below.
                await Task.Delay(PopupNavigationWatchdogTimeout, watchdogToken).ConfigureAwait(false);
                if (watchdogToken.IsCancellationRequested || _closed || _disposed != 0)
                {
                    return;
                }
                if (watchdogEpoch != Interlocked.Read(ref _latestPopupNavigationEpoch))
                {
                    return;
                }
                // Suppress while completion handler is processing final outcome concurrently.
                if (_latestPopupNavigationCompleted)
                {
                    return;
                }
                var dispatcher = _dispatcher;
                dispatcher?.BeginInvoke(new Action(() =>
                {
                    // The checks are repeated on the UI thread, because a newer navigation or a
                    // success may arrive while this call is queued.
                    if (_window == null || _closed || _disposed != 0)
                    {
                        return;
                    }
                    if (watchdogEpoch != Interlocked.Read(ref _latestPopupNavigationEpoch))
                    {
                        return;
                    }
                    if (_latestPopupNavigationCompleted)
                    {
                        return;
                    }
                    Log.WarnFormat(
                        "WebView2Browser {0} popup navigation watchdog timeout. Showing custom load failure. navigationId={1}",
                        Id, Interlocked.Read(ref _latestPopupNavigationId));
                    var info = new LoadStatusInfo(_browserApplicationDescriptor?.AppKey,
                        _browserApplicationDescriptor?.Url,
                        _navigatingUrl,
                        CoreWebView2WebErrorStatus.Timeout.ToString(),
                        (int)CoreWebView2WebErrorStatus.Timeout,
                        Contracts.LoadErrorType.ConnectionRelated,
                        "Popup navigation timed out",
                        _browserApplicationDescriptor?.AppName,
                        "WebView2",
                        string.Empty);
                    _window.ShowLoadFailure(info, null, () => Reload(), () => OpenSupportContacts());
                }));
            }
            catch (TaskCanceledException)
            {
                // no-op
            }
        }

        TaskHelper.ScheduleOnThreadPool(PopupNavigationWatchdogAsync, CancellationToken.None)
            .IgnoreAwait(Log, "WebView2Browser {0} popup watchdog failed", Id);
    }

    /// <summary>
    /// Maps WebView2 error statuses to load error categories. Timeouts and network failures are
    /// ConnectionRelated, and certificate errors are Certificate. Invalid server responses and
    /// authentication requests are HTTP, and everything else is Unexpected.
    /// </summary>
    private LoadErrorType ConvertErrorCode(CoreWebView2WebErrorStatus errorStatus)
    {
        switch (errorStatus)
        {
            case CoreWebView2WebErrorStatus.Timeout:
                return LoadErrorType.ConnectionRelated;

            case CoreWebView2WebErrorStatus.ServerUnreachable:
            case CoreWebView2WebErrorStatus.ConnectionAborted:
            case CoreWebView2WebErrorStatus.ConnectionReset:
            case CoreWebView2WebErrorStatus.Disconnected:
            case CoreWebView2WebErrorStatus.CannotConnect:
            case CoreWebView2WebErrorStatus.HostNameNotResolved:
                return LoadErrorType.ConnectionRelated;

            case CoreWebView2WebErrorStatus.CertificateCommonNameIsIncorrect:
            case CoreWebView2WebErrorStatus.CertificateExpired:
            case CoreWebView2WebErrorStatus.ClientCertificateContainsErrors:
            case CoreWebView2WebErrorStatus.CertificateRevoked:
            case CoreWebView2WebErrorStatus.CertificateIsInvalid:
                return LoadErrorType.Certificate;

            case CoreWebView2WebErrorStatus.ErrorHttpInvalidServerResponse:
                return LoadErrorType.HTTP;

            case CoreWebView2WebErrorStatus.RedirectFailed:
                return LoadErrorType.Unexpected;

            case CoreWebView2WebErrorStatus.Unknown:
            case CoreWebView2WebErrorStatus.OperationCanceled:
                return LoadErrorType.Unexpected;

            case CoreWebView2WebErrorStatus.ValidAuthenticationCredentialsRequired:
            case CoreWebView2WebErrorStatus.ValidProxyAuthenticationRequired:
                return LoadErrorType.HTTP;

            default:
                return LoadErrorType.Unexpected;
        }
    }

    /// <summary>
    /// Completes popup watchdogs. On success it sets _initialized, completes the initialization
    /// wait, injects the error and beforeunload hooks, shows the WebView and reports success. On
    /// failure it shows and reports a load error for HTTP statuses other than 200, and for popups
    /// with no HTTP status. Other failures are not reported in this method.
    /// </summary>
    private void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        Log.InfoFormat(
            $"WebView2Browser {Id} navigation completed. Success: {e.IsSuccess}, HttpStatusCode: {e.HttpStatusCode} NavigationId:{e.NavigationId}");
        var webView2 = sender as WebView2;
        if (webView2 == null)
        {
            return;
        }

        Log.Info($"OnNavigationCompleted Url:{webView2.Source}");

        // The completion flag is set before the token is cancelled, so a watchdog that already
        // woke up does not show a failure.
        if (e.IsSuccess && _browserType == WebView2BrowserType.Popup)
        {
            _latestPopupNavigationCompleted = true;

            var completedCts = Interlocked.Exchange(ref _popupNavigationWatchdogCts, null);
            completedCts?.Cancel();
            completedCts?.Dispose();
        }

        if (e.IsSuccess)
        {
            // From here on the gated public methods act; for non-popups this also ends
            // Initialize's wait.
            _initialized = true;
            _initTaskCompletionSource.TrySetResult(null);
            // Replaces window.onerror so page errors go to window.external.reportError; returning
            // true suppresses the default error handling.
            ExecuteJavaScript("DisableScriptError", @"
            function noError(errorMsg, url, lineNumber)
            {
                window.external.reportError(errorMsg, url, lineNumber);
                return true;
            }

            window.onerror = noError;");

            if (_disableOnBeforeUnloadDialogs)
            {
                // Reroutes beforeunload listeners added through addEventListener or attachEvent
                // into window.attachedOnBeforeUnloadListeners, where TryClose's wrapper runs them.
                // The early return keeps a second injection from wrapping the functions again.
                ExecuteJavaScript("HookOnBeforeUnloadListeners", @"
            (function () {
                if (window.attachedOnBeforeUnloadListeners) {
                    return;
                }
                var realAddEventListener = window.addEventListener;
                var realRemoveEventListener = window.removeEventListener;
                var realAttachEvent = window.attachEvent;
                var realDetachEvent = window.detachEvent;
                function onListenerAdded(fun) {
                    onListenerRemoved(fun);
                    if (!window.attachedOnBeforeUnloadListeners) {
                        window.attachedOnBeforeUnloadListeners = [ ];
                    }
                    window.attachedOnBeforeUnloadListeners.push(fun);
                }
                function onListenerRemoved(fun) {
                    if (window.attachedOnBeforeUnloadListeners)
                    {
                        for(var i in window.attachedOnBeforeUnloadListeners) {
                            if(window.attachedOnBeforeUnloadListeners[i] == fun) {
                                window.attachedOnBeforeUnloadListeners.splice(i,1);
                                break;
                            }
                        }
                    }
                }
                if (realAddEventListener) {
                    window.addEventListener = function (evt, fun, flag) {
                        if (evt == 'beforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAddEventListener(evt, fun, flag);
                        }
                    }
                    window.removeEventListener = function (evt, fun, flag) {
                        if (evt == 'beforeunload') {
                            onListenerRemoved(fun);
                        } else {
                            realRemoveEventListener(evt, fun, flag);
                        }
                    }
                }
                if (realAttachEvent) {
                    window.attachEvent = function (evt, fun) {
                        if (evt == 'beforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAttachEvent(evt, fun);
                        }
                    }
                    window.detachEvent = function (evt, fun) {
                        if (evt == 'beforeunload') {
                            onListenerRemoved(fun);
                        } else {
                            realDetachEvent(evt, fun);
                        }
                    }
                    if (typeof onBeforeUnload !== 'undefined') {
                        realAttachEvent('beforeunload', onBeforeUnload);
                    }
                }
            })();");
            }

            // Queued after the hook, so with suppression on, this listener is collected rather
            // than registered directly.
            ExecuteJavaScript("SubscribeToOnBeforeUnload", @"
            (function() {
                var onBeforeUnload = function()
                {
                    // If the current page shows confirmation dialog, then the function passed to timer will be executed only after dialog is closed.
                    setTimeout(window.external.onBeforeUnloadCompleted, 1);
                }
                if (window.addEventListener)
                {
                    window.addEventListener('beforeunload', onBeforeUnload);
                }
                else if (window.attachEvent)
                {
                    window.attachEvent('onbeforeunload', onBeforeUnload);
                }
            })();
            ");
            _window?.ShowWebView();
            Log.Info("LoadStatusChanged Success");
            _callbackAdaptor.LoadStatusChanged(Id, new WebBrowserLoadStatusChangedDto { Successfully = true });
            if (_browserType == WebView2BrowserType.Popup)
            {
                Log.Info($"Browser {Id} popup loaded (navigation completed); sending default layout message");
                // skipIfAlreadyExists is true, so a layout the host already set is not
                // overwritten.
                MagnetoSetDefaultLayout(true);
            }
        }
        else
        {
            // A popup navigation cancelled with no HTTP status is ignored. The watchdog stays
            // armed and still catches a navigation that never completes.
            if (_browserType == WebView2BrowserType.Popup && e.HttpStatusCode == 0 &&
                e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled)
            {
                Log.InfoFormat(
                    "WebView2Browser {0} popup completion ignored for transient OperationCanceled on latest navigation. navigationId={1}",
                    Id, e.NavigationId);
                return;
            }

            var httpStatusCode = e.HttpStatusCode;
            if (httpStatusCode > 0 && httpStatusCode != (int)HttpStatusCode.OK)
            {
                // The reason phrase comes from HttpResponseMessage for known codes, e.g. 404 gives
                // "Not Found". An undefined code such as 599 gives an empty description.
                var statusDescription =
                    Enum.IsDefined(typeof(HttpStatusCode), httpStatusCode) ?
                        new HttpResponseMessage((HttpStatusCode)httpStatusCode).ReasonPhrase : string.Empty;
                Log.ErrorFormat(
                    $"Browser {Id} navigation failed HttpStatusCode: {e.HttpStatusCode} error:{statusDescription}");

                var errorType = ConvertErrorCode(e.WebErrorStatus);

                var failedUrl = webView2.Source?.AbsoluteUri;
                var originalErrorCodeName = e.WebErrorStatus.ToString();
                if (_window != null)
                {

                    var info = new LoadStatusInfo(_browserApplicationDescriptor?.AppKey,
                        _browserApplicationDescriptor?.Url,
                        failedUrl,
                        originalErrorCodeName,
                        httpStatusCode,
                        errorType,
                       statusDescription,
                        _browserApplicationDescriptor?.AppName,
                        "WebView2",
                        string.Empty);
                    _window.ShowLoadFailure(info, null, () => Reload(), () => OpenSupportContacts());
                }

                var signal = new WebBrowserLoadStatusChangedDto
                {
                    Successfully = false,
                    ErrorType = errorType,
                    FailedUrl = failedUrl,
                    OriginalErrorCodeName = originalErrorCodeName,
                    OriginalErrorCode = httpStatusCode,
                    ErrorDescription = statusDescription,
                    AppKey = _browserApplicationDescriptor?.AppKey,
                    AppName = _browserApplicationDescriptor?.AppName,
                    InitialUrl = _browserApplicationDescriptor?.Url,
                    BrowserType = "WebView2",
                    EngineVersion = ""
                };

                _callbackAdaptor.LoadStatusChanged(Id, signal);
            }
            else if (_browserType == WebView2BrowserType.Popup && httpStatusCode == 0)
            {
                var errorType = ConvertErrorCode(e.WebErrorStatus);
                // With no HTTP status, the error status name is the description and its numeric
                // value the code. The URL falls back to _navigatingUrl when the control has no
                // source.
                var failedUrl = webView2.Source?.AbsoluteUri ?? _navigatingUrl;
                var originalErrorCodeName = e.WebErrorStatus.ToString();
                var statusDescription = originalErrorCodeName;
                Log.ErrorFormat(
                    "Browser {0} popup navigation failed with no HTTP status. WebErrorStatus={1}, failedUrl={2}",
                    Id, e.WebErrorStatus, failedUrl);

                if (_window != null)
                {
                    var info = new LoadStatusInfo(_browserApplicationDescriptor?.AppKey,
                        _browserApplicationDescriptor?.Url,
                        failedUrl,
                        originalErrorCodeName,
                        (int)e.WebErrorStatus,
                        errorType,
                        statusDescription,
                        _browserApplicationDescriptor?.AppName,
                        "WebView2",
                        string.Empty);
                    _window.ShowLoadFailure(info, null, () => Reload(), () => OpenSupportContacts());
                }

                var signal = new WebBrowserLoadStatusChangedDto
                {
                    Successfully = false,
                    ErrorType = errorType,
                    FailedUrl = failedUrl,
                    OriginalErrorCodeName = originalErrorCodeName,
                    OriginalErrorCode = (int)e.WebErrorStatus,
                    ErrorDescription = statusDescription,
                    AppKey = _browserApplicationDescriptor?.AppKey,
                    AppName = _browserApplicationDescriptor?.AppName,
                    InitialUrl = _browserApplicationDescriptor?.Url,
                    BrowserType = "WebView2",
                    EngineVersion = ""
                };

                _callbackAdaptor.LoadStatusChanged(Id, signal);
            }
        }
    }

    private void ProbeSynapseGlobals(WebView2 webView, int httpStatusCode)
    {
        string url;
        try
        {
            url = webView.Source?.AbsoluteUri;
            _dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    var result = await webView.ExecuteScriptAsync(
                        "(function(){try{return JSON.stringify({" +
                        "synapse: (typeof synapse !== 'undefined')," +
                        "synapseInitialized: (typeof synapse !== 'undefined' && !!synapse.initialized)," +
                        "ab_toolbar: (typeof ab_toolbar !== 'undefined')," +
                        "window_ab_toolbar: (typeof window.ab_toolbar !== 'undefined')," +
                        "messagingFacade: (typeof messagingFacade !== 'undefined')," +
                        "synapse_populate: (typeof synapse !== 'undefined' && typeof synapse.populate)," +
                        "synapse_configure: (typeof synapse !== 'undefined' && typeof synapse.configure)," +
                        "synapse_getMetadataXml: (typeof synapse !== 'undefined' && typeof synapse.getMetadataXml)," +
                        "synapse_Subject: (typeof synapse !== 'undefined' && typeof synapse.Subject)," +
                        "mf_Initialize: (typeof messagingFacade !== 'undefined' && typeof messagingFacade.Initialize)," +
                        "mf_GetMetadataXml: (typeof messagingFacade !== 'undefined' && typeof messagingFacade.GetMetadataXml)," +
                        "isEmbeddedBrowser: (typeof synapse !== 'undefined' && typeof ab_toolbar !== 'undefined')" +
                        "});}catch(e){return 'PROBE_ERROR:'+e;}})()");
                    Log.InfoFormat("[SynapseDiag] Post-navigation global probe. Browser {0}, http={1}, url={2}, result={3}",
                        Id, httpStatusCode, url, result);
                }
                catch (Exception exInner)
                {
                    Log.Warn($"[SynapseDiag] Browser {Id} probe execution failed for url {url}", exInner);
                }
            }));
        }
        catch (Exception ex)
        {
            Log.Warn($"[SynapseDiag] Browser {Id} failed to schedule Synapse global probe", ex);
        }
    }

    private void OnBasicAuthenticationRequested(object sender, CoreWebView2BasicAuthenticationRequestedEventArgs e)
    {
        Log.InfoFormat("WebView2Browser {0} BasicAuthenticationRequested for Uri: {1}, Challenge: {2}", Id, e.Uri, e.Challenge);
        try
        {
            Uri? uri;
            // An unparsable URI is passed to GetCredential as null.
            if (!Uri.TryCreate(e.Uri, UriKind.Absolute, out uri))
            {
                Log.DebugFormat("Browser {0} OnAuthenticate: cannot parse uri '{1}'. Using null instead", Id, e.Uri);
                uri = null;
            }

            Log.DebugFormat("Browser {0} OnAuthenticate: looking for network credential for uri '{1}'", Id, e.Uri);
            NetworkCredential nc = null;
            if (WebRequest.DefaultWebProxy != null && WebRequest.DefaultWebProxy.Credentials != null)
            {
                nc = WebRequest.DefaultWebProxy.Credentials.GetCredential(uri, "basic");
            }

            if (string.IsNullOrEmpty(nc?.UserName))
            {
                nc = CredentialCache.DefaultCredentials.GetCredential(uri, "basic");
            }

            if (!string.IsNullOrEmpty(nc?.UserName))
            {
                string userName = nc.UserName;
                if (!string.IsNullOrEmpty(nc.Domain))
                {
                    userName = nc.Domain + "\\" + userName;
                }
                e.Response.UserName = userName;
                e.Response.Password = nc.Password;
                Log.DebugFormat("Browser {0} OnAuthenticate: found network credential. UserName: {1}, Password: {2}", Id, userName, string.IsNullOrEmpty(nc.Password) ? String.Empty : "*");
            }
            else
            {
                Log.WarnFormat("Browser {0} OnAuthenticate: unable to find network credential for url '{1}'", Id, e.Uri);
            }
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("Browser {0} OnAuthenticate: exception occurred", ex, Id);
        }
    }

    /// <summary>
    /// Popups close themselves through Dispose; other browsers ask the host to close them by Id.
    /// </summary>
    private void CloseBrowser()
    {
        if (_browserType == WebView2BrowserType.Popup)
        {
            Dispose();
            return;
        }

        _callbackAdaptor.Close(Id);
    }

    /// <summary>
    /// Runs only when the descriptor enables analytic injection and a tracker source is configured.
    /// Errors are logged, never thrown.
    /// </summary>
    private async Task TryInjectWebTracker(CoreWebView2 coreWebView2)
    {
        try
        {
            if (_browserApplicationDescriptor == null || !_browserApplicationDescriptor.AnalyticInjection)
            {
                return;
            }

            var hostSettings = _callbackAdaptor.GetHostSettings();
            var webTrackerSource = hostSettings?.WebAnalyticTrackerSource;
            if (string.IsNullOrWhiteSpace(webTrackerSource))
            {
                Log.Debug($"Browser {Id} TryInjectWebTracker: tracker source not configured, skipping");
                return;
            }

            await InitializeWebTracker(coreWebView2, webTrackerSource, _browserApplicationDescriptor.AppKey ?? string.Empty);
        }
        catch (Exception ex)
        {
            Log.Error($"Browser {Id} TryInjectWebTracker: unexpected error", ex);
        }
    }

    /// <summary>
    /// Handles page messages. The plain string PageFullyLoaded is only logged, and only when its
    /// source host matches the descriptor's original URL. Anything else must be a JSON object with
    /// a type; non-JSON payloads and unknown types are ignored. Non-string messages make
    /// TryGetWebMessageAsString throw, which the outer catch logs.
    /// </summary>
    private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        try
        {
            var payload = e.TryGetWebMessageAsString();
            Log.InfoFormat("WebView2Browser {0} WebMessageReceived, Message: {1}", Id, payload);
            if (string.IsNullOrEmpty(payload))
            {
                return;
            }

            if (payload.Equals("PageFullyLoaded"))
            {
                try
                {
                    var url = _browserApplicationDescriptor.OrigUrl;
                    if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(e.Source))
                    {
                        var uriOrig = new Uri(url);
                        var uriSource = new Uri(e.Source);
                        if (uriOrig.Host.Equals(uriSource.Host))
                        {
                            Log.InfoFormat("WebView2Browser {0} Orig page fully loaded message received", Id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error while processing message PageFullyLoaded " + ex);
                }
            }
            else
            {
                JObject? msg = null;
                try
                {
                    msg = JObject.Parse(payload);
                }
                catch
                {
                    msg = null;
                }
                if (msg == null)
                {
                    return;
                }

                var messageType = (string)msg["type"];
                switch (messageType)
                {
                    case "magneto.connected":
                        // Marks the page connected and resends the last recorded layout operation.
                        _magnetoConnected = true;
                        Log.Info($"Browser {Id} connectToMagnetoContainer");
                        ReplayPendingMagnetoLayout();
                        break;

                    case "magneto.getLayoutResponse":
                        var layoutResponseMessageId = (string)msg["id"];
                        var layoutToken = msg["layout"];
                        // A missing or JSON-null layout is stored as null, which MagnetoGetLayout
                        // turns into Failed. Replies without an id are dropped.
                        var isNullLayout = layoutToken == null || layoutToken.Type == JTokenType.Null;
                        var layout = isNullLayout ? null : (string)msg["layout"];
                        if (!string.IsNullOrEmpty(layoutResponseMessageId))
                        {
                            _magnetoLayoutResponses.SetValue(layoutResponseMessageId, layout);
                        }
                        break;

                    case "closing.performClosingActionResponse":
                        var responseMessageId = (string)msg["id"];
                        switch ((string)msg["actionType"])
                        {
                            case "app":
                                Log.Info($"Browser {Id} PerformClosingAction: tenant app defined ab_toolbar.performClosingAction callback completed");
                                break;
                            case "error":
                                var errorMessage = (string)msg["message"];
                                if (!string.IsNullOrEmpty(errorMessage))
                                {
                                    errorMessage = StringHelper.TruncateLongString(errorMessage, 100);
                                }
                                Log.Warn($"Browser {Id} PerformClosingAction: tenant app javascript error '{errorMessage}'");
                                break;
                            default:
                                Log.Info($"Browser {Id} PerformClosingAction: tenant app not defined ab_toolbar.performClosingAction'), responded immediately");
                                break;
                        }
                        // Completes the pending PerformClosingAction only when the reply's id
                        // equals the token stored as its TaskCompletionSource's AsyncState, so a
                        // late reply to an earlier call is ignored.
                        if (!string.IsNullOrEmpty(responseMessageId))
                        {
                        var pendingPerformClosing = _performClosingActionResponse;
                        if (pendingPerformClosing != null &&
                            string.Equals(pendingPerformClosing.Task.AsyncState as string, responseMessageId, StringComparison.Ordinal))
                        {
                            pendingPerformClosing.TrySetResult(string.Empty);
                            }
                        }
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} OnWebMessageReceived processing failed", ex);
        }
    }

    /// <summary>
    /// Takes a deferral so WebView2 waits while the dialog service shows its dialog on the UI
    /// thread. Alert is always accepted; Confirm and Beforeunload are accepted only on OK. Other
    /// kinds, such as Prompt, complete without Accept, which WebView2 treats as cancel.
    /// </summary>
    private void OnScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs e)
    {
        Log.InfoFormat("WebView2Browser {0} ScriptDialogOpening: Kind={1}, Message={2}, Uri={3}", Id, e.Kind, e.Message, e.Uri);

        var deferral = e.GetDeferral();
        _dispatcher.InvokeAsync(async () =>
        {
            try
            {
                switch (e.Kind)
                {
                    case CoreWebView2ScriptDialogKind.Alert:
                        await _webView2DialogService.ShowDialog(Id, new WebView2DialogDescriptor
                        {
                            Title = "Alert",
                            Content = e.Message,
                            Button = MessageBoxButton.OK,
                            Image = MessageBoxImage.Asterisk,
                        }).ConfigureAwait(true);
                        e.Accept();
                        break;

                    case CoreWebView2ScriptDialogKind.Confirm:
                    case CoreWebView2ScriptDialogKind.Beforeunload:
                        var result = await _webView2DialogService.ShowDialog(Id, new WebView2DialogDescriptor
                        {
                            Title = "Confirm",
                            Content = e.Message,
                            Button = MessageBoxButton.OKCancel,
                            Image = MessageBoxImage.Question,
                        }).ConfigureAwait(true);
                        if (result == MessageBoxResult.OK)
                        {
                            e.Accept();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("WebView2Browser {0} ScriptDialogOpening handler failed", ex, Id);
            }
            finally
            {
                // Completing the deferral in finally releases the page even when the dialog fails.
                deferral.Complete();
            }
        });
    }

    /// <summary>
    /// Fires a synthetic beforeunload event in the page and returns its string returnValue. It
    /// returns null when there is no value, for authentication browsers, before the dispatcher
    /// exists, or on any error. ExecuteScriptAsync returns JSON text, so a quoted "Leave?"
    /// deserializes to Leave? and a quoted empty string becomes null.
    /// </summary>
    public Task<string> InvokeOnBeforeClose()
    {
        if (_browserType == WebView2BrowserType.Authentication)
        {
            Log.Debug($"Browser {Id} - skip script on authentication browser");
            return Task.FromResult<string>(null);
        }
        var dispatcher = _dispatcher;
        if (dispatcher == null)
        {
            Log.WarnFormat("Browser {0} InvokeOnBeforeClose skipped: dispatcher not ready", Id);
            return Task.FromResult<string>(null);
        }
        return dispatcher.InvokeAsync(async () =>
        {
            try
            {
                const string checkOnBehavioClose = @"
                    (function () {
                        var evt = document.createEvent('BeforeUnloadEvent');
                        evt.initEvent('beforeunload', true, false);
                        window.dispatchEvent(evt);
                        var v = evt.returnValue;
                        return (typeof v === 'string') ? v : '';
                    })();";

                var result = await _window.WebView2Control.ExecuteScriptAsync(checkOnBehavioClose);
                Log.Debug($"Browser {Id} - onbeforeunload result: {result}");

                string onBeforeUnloadMessage = null;
                if (!string.IsNullOrEmpty(result) && result != "null")
                {
                    try
                    {
                        onBeforeUnloadMessage = JsonConvert.DeserializeObject<string>(result);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Browser {Id} - failed to deserialize onbeforeunload result '{result}'", ex);
                        onBeforeUnloadMessage = result;
                    }
                }

                return string.IsNullOrEmpty(onBeforeUnloadMessage) ? null : onBeforeUnloadMessage;
            }
            catch (Exception)
            {
                return null;
            }
        }).Task.Unwrap();
    }

    public void SetOnBeforeUnloadResult(string onBeforeUnloadResultId, string onBeforeUnloadResult)
    {
        _onBeforeUnloadResults.SetValue(onBeforeUnloadResultId, onBeforeUnloadResult);
    }

    /// <summary>
    /// Must be called before the window is prepared; the cookies are applied once, in
    /// PrepareAndNavigate.
    /// </summary>
    public void SetInitialCookies(CookieCollection cookies)
    {
        _initialCookies = cookies;
    }

    public Task<MessageBoxResult> ShowDialog(WebView2DialogDescriptor descriptor)
    {
        if (descriptor == null)
        {
            throw new ArgumentNullException(nameof(descriptor));
        }
        return _webView2DialogService.ShowDialog(Id, descriptor);
    }

    public Task<string?> GetCookieValueAsync(string url, string cookieName)
    {
        var dispatcher = _dispatcher;
        if (dispatcher == null)
        {
            Log.WarnFormat("Browser {0} GetCookieValueAsync skipped: dispatcher not ready", Id);
            return Task.FromResult<string?>(null);
        }

        return dispatcher.InvokeAsync(async () =>
        {
            try
            {
                var core = _window?.WebView2Control?.CoreWebView2;
                if (core == null)
                {
                    return null;
                }

                var uri = new Uri(url);
                var domain = uri.GetLeftPart(UriPartial.Authority);
                var cookies = await core.CookieManager.GetCookiesAsync(domain);
                foreach (var cookie in cookies)
                {
                    if (cookie.Name.Equals(cookieName, StringComparison.OrdinalIgnoreCase))
                    {
                        return cookie.Value;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {Id} failed to read cookie '{cookieName}'", ex);
                return null;
            }
        }).Task.Unwrap();
    }

    /// <summary>
    /// Asks the page to run ab_toolbar.performClosingAction and waits up to 60 seconds for its
    /// reply, matched by a fresh token. The page replies at once with actionType none when it has
    /// no such function, or error when the call throws. Skipped for authentication browsers, before
    /// the first successful navigation and after close.
    /// </summary>
    public async Task PerformClosingAction()
    {
        if (_browserType == WebView2BrowserType.Authentication)
        {
            Log.Debug($"Browser {Id} - skip PerformClosingAction on authentication browser");
            return;
        }
        if (_closed || !_initialized)
        {
            Log.Warn($"Browser {Id} PerformClosingAction skipped: not initialized or closed");
            return;
        }

        var performClosingToken = Guid.NewGuid().ToString("N");
        var performClosingTokenJs = JsonConvert.SerializeObject(performClosingToken);
        var script = $@"
                (function(){{
                  try {{
                    if (window.ab_toolbar && typeof window.ab_toolbar.performClosingAction === 'function') {{
                      window.ab_toolbar.performClosingAction(function(){{
                        try {{ chrome.webview.postMessage(JSON.stringify({{ type:'closing.performClosingActionResponse', id:{performClosingTokenJs}, actionType:'app' }})); }} catch(_){{}}
                      }});
                    }} else {{
                      chrome.webview.postMessage(JSON.stringify({{ type:'closing.performClosingActionResponse', id:{performClosingTokenJs}, actionType:'none' }}));
                    }}
                  }} catch(e) {{
                    try {{ chrome.webview.postMessage(JSON.stringify({{ type:'closing.performClosingActionResponse', id:{performClosingTokenJs}, actionType:'error', message: (e && e.message) ? e.message : String(e) }})); }} catch(_){{}}
                  }}
                }})();";

        // The token is the TaskCompletionSource's AsyncState, which OnWebMessageReceived compares
        // to the reply id. The field is set before the script runs so a fast reply is not missed,
        // and cleared on every exit.
        var tcs = new TaskCompletionSource<string>(performClosingToken);
        _performClosingActionResponse = tcs;

        var dispatcher = _dispatcher;
        if (dispatcher == null)
        {
            Log.WarnFormat("Browser {0} PerformClosingAction skipped: dispatcher not ready", Id);
            _performClosingActionResponse = null;
            return;
        }
        try
        {
            await dispatcher.InvokeAsync(async () =>
            {
                return await _window.WebView2Control.ExecuteScriptAsync(script);
            }).Task.Unwrap();
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} PerformClosingAction failed to execute script", ex);
            _performClosingActionResponse = null;
            return;
        }

        var winner = await Task.WhenAny(tcs.Task, Task.Delay(PerformClosingActionTimeout));
        if (!ReferenceEquals(winner, tcs.Task))
        {
            Log.Warn($"Browser {Id} PerformClosingAction timeout");
            _performClosingActionResponse = null;
            return;
        }

        try
        {
            await tcs.Task;
        }
        catch (Exception ex)
        {
            Log.Warn($"Browser {Id} PerformClosingAction await failed", ex);
        }
        finally
        {
            _performClosingActionResponse = null;
        }
    }
    /// <summary>
    /// The one pending closing request. A newer call replaces it, and a reply meant for the
    /// replaced request no longer matches.
    /// </summary>
    private volatile TaskCompletionSource<string> _performClosingActionResponse;

    private readonly AwaitableDictionary<string, string> _onBeforeUnloadResults = new();
}
