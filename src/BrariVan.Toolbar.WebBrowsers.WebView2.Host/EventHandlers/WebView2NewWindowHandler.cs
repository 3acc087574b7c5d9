/*
 * Handles a WebView2 request to open a new window by building and showing a popup browser off the
 * UI thread. The event is marked handled and deferred right away. A background task then picks a
 * popup id, optionally binds a cross-window child id, and resolves direct-link size, details and
 * URI. It configures the new browser and builds a descriptor from the parent's descriptor. It then
 * initializes the browser, registers it and opens it in the lightweight popup panel. For
 * about:blank targets the popup's CoreWebView2 is handed back as e.NewWindow, and the deferral is
 * completed on the UI dispatcher whether the work succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.CrossWindow;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.LightweightPopup;
using Microsoft.Web.WebView2.Core;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.EventHandlers
{
    // https://learn.microsoft.com/en-us/microsoft-edge/webview2/how-to/popups
    internal sealed class WebView2NewWindowHandler
    {
        /// <summary>
        /// Id of the browser that raised the request, used for logging, cross-window binding,
        /// parent lookups and as the popup's parent id.
        /// </summary>
        private readonly int _parentBrowserId;
        private readonly IntPtr _parentHwnd;
        private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;
        private readonly IDirectLinkHandler _directLinkHandler;
        private readonly IWebView2BrowserFactory _browserFactory;
        private readonly WebView2LightweightPopupHost _lightweightPopupHost;
        private readonly WebView2WebBrowserService _webBrowserService;

        private static readonly ILog Log = LogManager.GetLogger<WebView2NewWindowHandler>();

        /// <summary>
        /// Maximum time to wait for the popup panel to open before carrying on.
        /// </summary>
        private static readonly TimeSpan PopupPanelLoadTimeout = TimeSpan.FromSeconds(5);

        public WebView2NewWindowHandler(
            int parentBrowserId,
            IntPtr parentHwnd,
            IWebBrowserHostCallbackAdaptor callbackAdaptor,
            IDirectLinkHandler directLinkHandler,
            IWebView2BrowserFactory browserFactory,
            WebView2LightweightPopupHost lightweightPopupHost,
            WebView2WebBrowserService webBrowserService
        )
        {
            _parentBrowserId = parentBrowserId;
            _parentHwnd = parentHwnd;
            _callbackAdaptor = callbackAdaptor;
            _directLinkHandler = directLinkHandler;
            _browserFactory = browserFactory;
            _lightweightPopupHost = lightweightPopupHost;
            _webBrowserService = webBrowserService;
        }

        /// <summary>
        /// Returns as soon as the background task is started; the deferral keeps WebView2's request
        /// open until the task's finally block completes it.
        /// </summary>
        public void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            string targetUri = e.Uri;
            string requestedWindowName = e.Name;
            // Decides the later strategy: only blank targets get e.NewWindow assigned, and only
            // non-blank targets get a cross-window child id.
            bool isBlankTarget = IsBlankTarget(targetUri);

            Log.InfoFormat(
                "Browser {0} NewWindowRequested: uri='{1}', isBlankTarget={2} -> strategy={3}",
                _parentBrowserId,
                targetUri,
                isBlankTarget,
                isBlankTarget
                    ? "assign e.NewWindow (opener needs a usable same-origin window handle)"
                    : "do NOT assign e.NewWindow (preserve host-object channel)"
            );

            CoreWebView2WindowFeatures windowFeatures = e.WindowFeatures;
            // Size and position become null when the script did not ask for them, so
            // SetPopupBounds gets null rather than the feature object's values.
            int? requestedWidth = windowFeatures.HasSize ? (int?)windowFeatures.Width : null;
            int? requestedHeight = windowFeatures.HasSize ? (int?)windowFeatures.Height : null;
            int? requestedLeft = windowFeatures.HasPosition ? (int?)windowFeatures.Left : null;
            int? requestedTop = windowFeatures.HasPosition ? (int?)windowFeatures.Top : null;

            // Both steps happen synchronously before any await; the deferral must be taken while
            // the event is still being raised so that e.NewWindow can still be set later.
            CoreWebView2Deferral deferral = e.GetDeferral();
            e.Handled = true;

            // Captured on the thread that raised the event, because the Task.Run body runs on a
            // pool thread and must marshal the NewWindow assignment and deferral completion back
            // to it.
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
            Task.Run(async () =>
            {
            try
            {
                int newBrowserId = _callbackAdaptor.GetPopupBrowserId();
                Log.InfoFormat("Browser {0} creating popup browser {1} for uri='{2}'", _parentBrowserId, newBrowserId, targetUri);

                string selfChildId = null;
                if (!isBlankTarget)
                {
                    // Bind the popup to a cross-window child id before its first navigation.
                    selfChildId = CrossWindowMessageRelay.Instance.BindPendingChild(_parentBrowserId, newBrowserId, targetUri, requestedWindowName);
                    if (!string.IsNullOrEmpty(selfChildId))
                    {
                        Log.InfoFormat(
                            "Browser {0} popup {1} bound to cross-window cid '{2}'",
                            _parentBrowserId,
                            newBrowserId,
                            selfChildId
                        );
                    }
                }

                // May also supply webAppDetails; the default width and height are only used when
                // this returns true.
                bool sizeWasConverted = _directLinkHandler.TryGetDefaultSizeForApplicationDirectLink(
                    targetUri,
                    out int defaultWidth,
                    out int defaultHeight,
                    out WebAppDetailsForPopupDto webAppDetails
                );

                // Falls back to a plain details lookup when the size lookup gave none; details may
                // still stay null.
                if (webAppDetails == null)
                {
                    webAppDetails = _directLinkHandler.GetWebAppDetailsForLink(targetUri);
                }

                string navigationUri = targetUri;
                // The converted URI is used for navigation and the descriptor, while the binding
                // and detail lookups above use the original targetUri.
                if (_directLinkHandler.TryHandleDirectLink(targetUri, out string directLinkUri))
                {
                    Log.InfoFormat(
                        "Browser {0} converted popup direct link '{1}' to '{2}'",
                        _parentBrowserId,
                        targetUri,
                        directLinkUri
                    );
                    navigationUri = directLinkUri;
                }

                GeneratePopupName(webAppDetails, out string appKey, out string appName);
         
                var newBrowser = _browserFactory.CreatePopupBrowser(newBrowserId, _parentBrowserId);

                // A caller-provided window name wins; otherwise the name is taken from an
                // "await-window-id/<name>" segment of the navigation URI.
                string popupWindowName = requestedWindowName;
                // Example: window.open(url, "_blank") with a navigation URI ending in
                // "await-window-id/report%201?x=1" sets the name to "report 1".
                if (string.IsNullOrEmpty(popupWindowName)
                    || popupWindowName.Equals("_blank", StringComparison.OrdinalIgnoreCase))
                {
                    popupWindowName = TryExtractAwaitWindowId(navigationUri);
                }
                if (!string.IsNullOrEmpty(popupWindowName))
                {
                    newBrowser.SetPopupWindowName(popupWindowName);
                    Log.InfoFormat(
                        "Browser {0} popup {1} window.name set to '{2}'",
                        _parentBrowserId, newBrowserId, popupWindowName
                    );
                }

                if (!string.IsNullOrEmpty(selfChildId))
                {
                    newBrowser.SetPopupSelfChildId(selfChildId);
                    Log.InfoFormat(
                        "Browser {0} popup {1} self-child-cid set to '{2}'",
                        _parentBrowserId, newBrowserId, selfChildId
                    );
                }

                // Passes null when no web app details were found.
                newBrowser.SetPopupIcon(webAppDetails?.WebAppImageData);

                // The first four values are the script's request; the last two are defaults used
                // only when a direct-link size was found.
                newBrowser.SetPopupBounds(
                    requestedWidth,
                    requestedHeight,
                    requestedLeft,
                    requestedTop,
                    sizeWasConverted ? defaultWidth : (int?)null,
                    sizeWasConverted ? defaultHeight : (int?)null
                );

                // Forward the currently-known cookies to the popup.
                var parentCookies = _webBrowserService.GetCookies();
                // Skips the call when the service returns null.
                if (parentCookies != null)
                {
                    newBrowser.SetInitialCookies(parentCookies);
                }

                // If the parent is not found, the descriptor falls back to an empty log folder, an
                // empty environment-variable dictionary and analytic injection off.
                var parentBrowser = _webBrowserService.GetBrowser(_parentBrowserId);
                BrowserApplicationDescriptor parentDescriptor = parentBrowser == null
                    ? null
                    : await parentBrowser.GetApplicationDescriptor().ConfigureAwait(false);
                string logFolder = parentDescriptor?.LogFolder ?? string.Empty;

                // Each popup gets a fresh GUID string. PopupLaunchDetails is only built when web
                // app details exist, and it carries the parent's app key, or null without a parent
                // descriptor.
                var popupDescriptor = new BrowserApplicationDescriptor(
                    logFolder,
                    Guid.NewGuid().ToString(),
                    navigationUri,
                    appKey,
                    appName,
                    parentDescriptor?.EnvironmentVariables ?? new Dictionary<string, string>(),
                    null,
                    parentDescriptor?.AnalyticInjection ?? false,
                    webAppDetails == null 
                        ? (PopupLaunchDetails)null 
                        : new PopupLaunchDetails(webAppDetails.AppKey, webAppDetails.LocationAddress, webAppDetails.AppName, parentDescriptor?.AppKey)
                );

                // Must finish before GetCoreWebView2Async below, which reads the core created
                // during initialization.
                await newBrowser.Initialize(navigationUri, popupDescriptor, uiDispatcher).ConfigureAwait(false);

                if (isBlankTarget)
                {
                    CoreWebView2 popupCore = await newBrowser.GetCoreWebView2Async().ConfigureAwait(false);
                    if (popupCore != null)
                    {
                        // Set on the UI dispatcher and before the deferral is completed in
                        // finally, so WebView2 can hand this window back to the opener.
                        await uiDispatcher.InvokeAsync(() => e.NewWindow = popupCore);
                        Log.InfoFormat(
                            "Browser {0} popup {1} assigned to e.NewWindow; window.open() will return a usable window handle to the opener",
                            _parentBrowserId,
                            newBrowserId
                        );
                    }
                    else
                    {
                        Log.WarnFormat(
                            "Browser {0} popup {1} has no CoreWebView2 to assign to e.NewWindow; window.open() will return null and the opener will not be able to write into the popup",
                            _parentBrowserId,
                            newBrowserId
                        );
                    }
                }
                else
                {
                    Log.InfoFormat(
                        "Browser {0} popup {1} left unassigned (e.NewWindow not set) so the host-object channel and Synapse bridge keep working; window.open() returns null",
                        _parentBrowserId,
                        newBrowserId
                    );
                }

                // Registered before the panel opens, so the popup is known to the service while
                // the panel loads.
                _webBrowserService.RegisterPopupBrowser(newBrowserId, newBrowser);

                var openRequest = new OpenPopupRequestDto(
                    string.Empty,
                    appName,
                    newBrowserId,
                    newBrowser.Hwnd,
                    _parentBrowserId,
                    webAppDetails?.Maximized ?? false,
                    webAppDetails?.WebAppImageData
                );

                // WhenAny does not cancel popupTask; after a timeout it keeps running in the
                // background while this task moves on.
                var popupTask = _lightweightPopupHost.OpenPopupInternal(openRequest);
                // On timeout fall through instead of blocking the popup open.
                var timeoutTask = Task.Delay(PopupPanelLoadTimeout);
                Task winner = await Task.WhenAny(popupTask, timeoutTask).ConfigureAwait(false);
                if (!ReferenceEquals(winner, popupTask))
                {
                    Log.WarnFormat(
                        "Browser {0} popup {1} panel load timed out after {2}s",
                        _parentBrowserId,
                        newBrowserId,
                        PopupPanelLoadTimeout.TotalSeconds
                    );
                }

                // Logged after a timeout as well as after a normal open.
                Log.InfoFormat("Browser {0} popup {1} opened successfully", _parentBrowserId, newBrowserId);
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so the deferral is still completed
                // below.
                Log.Error($"Browser {_parentBrowserId} exception while handling NewWindowRequested", ex);
            }
            finally
            {
                // Runs on every path, so WebView2 is never left waiting on an uncompleted
                // deferral.
                await uiDispatcher.InvokeAsync(() => deferral.Complete());
            }
            });
        }

        /// <summary>
        /// Returns the unescaped segment following "await-window-id/" in the URL, or null if there is none.
        /// </summary>
        private static string TryExtractAwaitWindowId(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            const string marker = "await-window-id/";
            int idx = url.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (idx < 0)
            {
                return null;
            }

            int start = idx + marker.Length;
            int end = url.IndexOfAny(new[] { '/', '?', '&', '#' }, start);
            string name = end < 0 ? url.Substring(start) : url.Substring(start, end - start);
            name = name.Trim();
            // A whitespace-only segment or one empty after the marker gives null, and the caller
            // then sets no window name.
            return string.IsNullOrEmpty(name) ? null : Uri.UnescapeDataString(name);
        }

        /// <summary>
        /// True for null or whitespace and for a trimmed, case-insensitive "about:blank",
        /// "about:blank?…" or "about:blank#…"; "about:blankx" is not blank.
        /// </summary>
        private static bool IsBlankTarget(string targetUri)
        {
            if (string.IsNullOrWhiteSpace(targetUri))
            {
                return true;
            }

            string trimmed = targetUri.Trim();
            return trimmed.Equals("about:blank", StringComparison.OrdinalIgnoreCase)
                || trimmed.StartsWith("about:blank?", StringComparison.OrdinalIgnoreCase)
                || trimmed.StartsWith("about:blank#", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// appKey comes only from webAppDetails. Without details, the name is derived from the
        /// parent only when its descriptor task has already completed, so this never waits on it.
        /// Otherwise a fixed placeholder name is used.
        /// </summary>
        private void GeneratePopupName(WebAppDetailsForPopupDto webAppDetails, out string appKey, out string appName)
        {
            appKey = null;

            if (webAppDetails != null)
            {
                appKey = webAppDetails.AppKey;
                appName = webAppDetails.AppName;

                return;
            }
            
            var parentBrowser = _webBrowserService.GetBrowser(_parentBrowserId);
            if (parentBrowser != null)
            {
                var task = parentBrowser.GetApplicationDescriptor();
                if (task.IsCompleted && task.Result != null)
                {
                    string parentAppName = task.Result.AppName ?? string.Empty;
                    // Example: "Mail" becomes "Mail popup", and "Mail popup" stays as is, so
                    // popups of popups do not stack suffixes. A null parent name gives " popup".
                    appName = parentAppName.EndsWith(" popup")
                        ? parentAppName
                        : $"{parentAppName} popup";

                    return;
                }
            }

            appName = "Non initialized app popup";
        }
    }
}
