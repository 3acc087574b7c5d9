/*
 * Exposes a surface of host methods that page script in a WebView2 browser calls to drive its
 * hosting window and the wider toolbar: resizing, flashing, zoom, badges, preferences, tags, menu
 * items, dialogs, clipboard and cross-window messaging. Almost every call first queues an
 * analytics event, then either acts on the owning WebView2Browser directly or forwards to the
 * IWebBrowserHostCallbackAdaptor. Fire-and-forget calls go through TaskHelper.IgnoreAwait over
 * TaskHelper.ScheduleOnThreadPool, while calls that return a value wait on that task with
 * GetAwaiter().GetResult(). Failures are logged and turned into neutral results such as null,
 * "{}", "[]", "none" or an empty array rather than thrown back to script. Two pieces of
 * per-instance state are shared across calls: a flashing flag, and a map of menu items this
 * browser created, which later removal and navigation cleanup depend on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.CrossWindow;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using Common.Logging;
using Newtonsoft.Json;
using TabStatusColor = GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor.TabStatusColor;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    /// <summary>
    /// ComVisible with an AutoDual class interface makes every public method here reachable through
    /// COM late binding, so each public signature is effectively part of the script API; the
    /// lowercase names are what script sees, and renaming or changing parameters breaks callers in
    /// the page.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class WebView2HostObjectScript
    {
        private readonly WebView2Browser _browser;
        private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;
        /// <summary>
        /// Read once in the constructor and never refreshed, so isWebSsoAvailable and
        /// isCidpAvailable report the values in effect when this object was created.
        /// </summary>
        private readonly WebBrowserHostSettings _webBrowserHostSettings;
        private readonly IConsoleLoggerRegistry _consoleLoggerRegistry;
        private readonly IWebView2ConsoleLogger _consoleLogger;

        private static readonly ILog Log = LogManager.GetLogger<WebView2HostObjectScript>();
        /// <summary>
        /// One HttpClient is shared by all instances for the process lifetime, which avoids
        /// creating a client per call in getPlexusConnectionDetailsAsync.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Built once per process from the process command line; getServerLocationSync reads its
        /// toolbar.* values through it.
        /// </summary>
        private static readonly CommandLineArgumentParser CommandLineArgumentParser =
            new CommandLineArgumentParser("", Environment.GetCommandLineArgs());

        /// <summary>
        /// Deserialization target for the JSON descriptor that script passes to createMenuItem and
        /// removeMenuItem; the property names in the JsonProperty attributes are the wire format
        /// script must use.
        /// </summary>
        private class JsMenuItemDescriptorObject
        {
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("base64PngIcon")]
            public string Base64PngIcon { get; set; }

            /// <summary>
            /// Nullable so a missing "order" can be told apart from an explicit one; createMenuItem
            /// turns a missing value into 0 through GetValueOrDefault.
            /// </summary>
            [JsonProperty("order")]
            public int? Order { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            /// <summary>
            /// The initializer gives a non-null key descriptor when "menuItemKeyDescriptor" is
            /// absent from the JSON, so the Key and ParentKey reads in createMenuItem work on a
            /// descriptor with no keys.
            /// </summary>
            [JsonProperty("menuItemKeyDescriptor")]
            public MenuItemKeyDescriptor MenuItemKeyDescriptor { get; set; } = new MenuItemKeyDescriptor();
        }

        private class MenuItemKeyDescriptor
        {
            [JsonProperty("parentKey")]
            public string ParentKey { get; set; }

            [JsonProperty("key")]
            public string Key { get; set; }
        }

        /// <summary>
        /// An int rather than a bool so Interlocked.Exchange can set and read it atomically: 1
        /// means startFlashing was last requested, 0 means a stop was requested or the host window
        /// regained focus.
        /// </summary>
        private int _isFlashingActive = 0;
        /// <summary>
        /// Maps each created menu item key to its parent key, with null keys stored as empty
        /// strings; it lets removeMenuItem drop a whole subtree and lets ClearMenuItems work out
        /// which items to remove on navigation.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _menuItems = new ConcurrentDictionary<string, string>();

        internal WebView2HostObjectScript(
          WebView2Browser webView2Browser,
          IWebBrowserHostCallbackAdaptor callbackAdaptor,
          IConsoleLoggerRegistry consoleLoggerRegistry,
          IWebView2ConsoleLogger consoleLogger)
        {
            _browser = webView2Browser;
            _callbackAdaptor = callbackAdaptor;
            _consoleLoggerRegistry = consoleLoggerRegistry;
            _consoleLogger = consoleLogger;
            // The settings are captured here, so the adaptor must already be able to answer
            // GetHostSettings while the browser is being set up.
            _webBrowserHostSettings = _callbackAdaptor.GetHostSettings();
        }

        /// <summary>
        /// Returns the child id from the relay, or null when registration throws, so script can
        /// treat null as "no child registered".
        /// </summary>
        public string abCrossWindowRegisterChild(string url, string name)
        {
            try
            {
                var cid = CrossWindowMessageRelay.Instance.RegisterPendingChild(_browser.Id, url, name);
                Log.InfoFormat("[CrossWindowDiag] Browser {0} abCrossWindowRegisterChild name='{1}' -> '{2}'",
                    _browser.Id, name, cid ?? "<null>");
                return cid;
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowRegisterChild failed", ex);
                return null;
            }
        }

        public void abCrossWindowSignalReady()
        {
            try
            {
                _browser.MarkCrossWindowDocumentReady();
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowSignalReady failed", ex);
            }
        }

        public void abCrossWindowPostToChild(string cid, string dataJson, string targetOrigin)
        {
            try
            {
                // The sender origin comes from the browser's current document, not from script, so
                // a page cannot claim another origin when posting.
                var origin = _browser.GetCurrentDocumentOrigin();
                Log.InfoFormat("[CrossWindowDiag] Browser {0} abCrossWindowPostToChild cid='{1}' (len={2}, origin={3})",
                    _browser.Id, cid, dataJson?.Length ?? 0, origin ?? "<null>");
                // With no known origin the message is dropped and only a warning is logged; script
                // gets no error for this case.
                if (origin == null)
                {
                    Log.Warn($"Browser {_browser.Id} abCrossWindowPostToChild dropped: sender origin unknown");
                    return;
                }
                // The target origin is normalized first, so the relay always gets "*", a
                // serialized origin or the literal "null".
                CrossWindowMessageRelay.Instance.PostToChild(_browser.Id, cid, dataJson, origin,
                    NormalizeTargetOrigin(targetOrigin));
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowPostToChild failed", ex);
            }
        }

        public void abCrossWindowCancelChild(string cid)
        {
            try
            {
                CrossWindowMessageRelay.Instance.CancelPendingChild(_browser.Id, cid);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowCancelChild failed", ex);
            }
        }

        public void abCrossWindowCloseChild(string cid)
        {
            try
            {
                CrossWindowMessageRelay.Instance.CloseChild(_browser.Id, cid);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowCloseChild failed", ex);
            }
        }

        /// <summary>
        /// Maps empty, null or "*" to "*"; any other value is passed through
        /// WebView2Browser.ToSerializedOrigin, and a value it cannot convert becomes the string
        /// "null" instead of a wildcard.
        /// </summary>
        private static string NormalizeTargetOrigin(string targetOrigin)
        {
            if (string.IsNullOrEmpty(targetOrigin) || targetOrigin == "*")
            {
                return "*";
            }
            return WebView2Browser.ToSerializedOrigin(targetOrigin) ?? "null";
        }

        /// <summary>
        /// Lets a child window find its own id from the relay; null means this browser is not known
        /// as a child or the lookup threw.
        /// </summary>
        public string abCrossWindowGetSelfChildId()
        {
            try
            {
                var cid = CrossWindowMessageRelay.Instance.GetChildCidForBrowser(_browser.Id);
                Log.InfoFormat("[CrossWindowDiag] Browser {0} abCrossWindowGetSelfChildId -> '{1}'",
                    _browser.Id, cid ?? "<null>");
                return cid;
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowGetSelfChildId failed", ex);
                return null;
            }
        }

        public void abCrossWindowPostToOpener(string dataJson, string targetOrigin)
        {
            try
            {
                // Same origin rule as abCrossWindowPostToChild: without a current document origin
                // the message never reaches the relay.
                var origin = _browser.GetCurrentDocumentOrigin();
                Log.InfoFormat("[CrossWindowDiag] Browser {0} abCrossWindowPostToOpener (len={1}, origin={2})",
                    _browser.Id, dataJson?.Length ?? 0, origin ?? "<null>");
                if (origin == null)
                {
                    Log.Warn($"Browser {_browser.Id} abCrossWindowPostToOpener dropped: sender origin unknown");
                    return;
                }
                CrossWindowMessageRelay.Instance.PostToOpener(_browser.Id, dataJson, origin,
                    NormalizeTargetOrigin(targetOrigin));
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} abCrossWindowPostToOpener failed", ex);
            }
        }

        public void resizeTo(int width, int height)
        {
            Log.InfoFormat("Browser {0} resizeTo: width={1}, height={2}", _browser.Id, width, height);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.resizeTo");
            // Fire-and-forget pattern used throughout: the adaptor call runs through
            // TaskHelper.ScheduleOnThreadPool, and IgnoreAwait logs any failure with the given
            // format and browser id, so script returns at once and never sees the outcome.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.Resize(_browser.Id, width, height)),
                Log, "Browser {0} Exception while handling resizeTo", _browser.Id);
        }

        public void bringToFront()
        {
            Log.InfoFormat("Browser {0} bringToFront", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.bringToFront");
            // activate and bringToFront both call _browser.BringToFront and differ only in the
            // analytics context they record.
            _browser.BringToFront();
        }

        public void activate()
        {
            Log.InfoFormat("Browser {0} activate", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.activate");
            _browser.BringToFront();
        }

        public void activateContainer()
        {
            Log.InfoFormat("Browser {0} activateContainer", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.activateContainer");
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.ApplyWindowAction(_browser.Id, WebBrowserWindowAction.Activate)),
                Log, "Browser {0} Exception while handling activateContainer", _browser.Id);
        }

        public void showInactive()
        {
            Log.InfoFormat("Browser {0} showInactive", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.showInactive");
            // Unlike bringToFront, which acts on the browser directly, the two window actions here
            // go through the adaptor on a background task.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.ApplyWindowAction(_browser.Id, WebBrowserWindowAction.ShowInactive)),
                Log, "Browser {0} Exception while handling showInactive", _browser.Id);
        }

        public void nativeResizeTo(int width, int height)
        {
            Log.InfoFormat("Browser {0} nativeResizeTo", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.nativeResizeTo");
            // Does exactly what resizeTo does, apart from its log text and analytics context.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.Resize(_browser.Id, width, height)),
                Log, "Browser {0} Exception while handling nativeResizeTo", _browser.Id);
        }

        public void minimize()
        {
            Log.InfoFormat("Browser {0} minimize", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.minimize");
            _browser.Minimize();
        }

        public void maximize()
        {
            Log.InfoFormat("Browser {0} maximize", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.maximize");
            _browser.Maximize();
        }

        public void zoomIncrease()
        {
            Log.InfoFormat("Browser {0} zoomIncrease", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.zoomIncrease");
            _browser.ZoomIncrease();
        }

        public void zoomDecrease()
        {
            Log.InfoFormat("Browser {0} zoomDecrease", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.zoomDecrease");
            _browser.ZoomDecrease();
        }

        public void resetZoom()
        {
            Log.InfoFormat("Browser {0} resetZoom", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.resetZoom");
            _browser.ResetZoom();
        }

        public void disableZoomHandling()
        {
            Log.InfoFormat("Browser {0} disableZoomHandling", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.disableZoomHandling");

            // The native zoom handling is turned off first; the injected script then blocks the
            // zoom keyboard shortcuts and ctrl+wheel inside the page.
            _browser.DisableZoomHandling();

            // Ctrl with '+', '=', '-' or '0' and ctrl+wheel are cancelled; the listeners are added
            // with passive set to false so preventDefault can take effect on wheel events;
            // enableZoomHandling removes them by function name, so these names must stay in step
            // with its script.
            var script = @"
                function disableZoomKeys(event) {
                    if (event.ctrlKey) {
                        if (['+', '=', '-', '0'].includes(event.key)) {
                            event.preventDefault();
                        }
                    }
                }
                document.addEventListener('keydown', disableZoomKeys, { passive: false });

                function disableZoomMouseWheel(event) {
                    if (event.ctrlKey) {
                        event.preventDefault();
                    }
                }
                document.addEventListener('wheel', disableZoomMouseWheel, { passive: false });
            ";

            _browser.ExecuteJavaScript("Disable Zoom Controls", script);
        }

        public void enableZoomHandling()
        {
            Log.InfoFormat("Browser {0} enableZoomHandling", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.enableZoomHandling");

            // Reverses disableZoomHandling in the same order: native handling back on, then the
            // injected listeners removed.
            _browser.EnableZoomHandling();

            var script = @"
                document.removeEventListener('keydown', disableZoomKeys, { passive: false });
                document.removeEventListener('wheel', disableZoomMouseWheel, { passive: false });
            ";

            _browser.ExecuteJavaScript("Disable Zoom Controls", script);
        }

        public void copyToClipboard(string message)
        {
            Log.InfoFormat("Browser {0} copyToClipboard", _browser.Id);
            // Records no analytics event, unlike most other entry points.
            _browser.CopyToClipboard(message);
        }

        public void closeApp()
        {
            Log.InfoFormat("Browser {0} closeApp", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.closeApp");
            _browser.CloseApp();
        }

        /// <summary>
        /// Always flashes both caption and tray and always uses counter mode; count 0 is treated as
        /// unlimited and becomes uint.MaxValue.
        /// </summary>
        public void startFlashing(bool forceFlashingInForeground = false, uint count = uint.MaxValue, uint periodMs = 0)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.startFlashing");

            var flashOptions = WebBrowserWindowFlashingOptions.CaptionAndTray;
            flashOptions |= WebBrowserWindowFlashingOptions.UntilCounter;
            count = count == 0 ? uint.MaxValue : count;

            // Setting the flag before the flashing request is queued lets a later focus-triggered
            // stop see the flashing as active.
            Interlocked.Exchange(ref _isFlashingActive, 1);
            Log.InfoFormat(
                "Browser {0} startFlashing forceFlashingInForeground={1}, count={2}, periodMs={3}, status={4} ({5})",
                _browser.Id, forceFlashingInForeground, count, periodMs, flashOptions, (int)flashOptions);

            // Count and PeriodMs are uint values cast to int; in the default unchecked context an
            // unlimited count, uint.MaxValue, reaches the DTO as -1, while a count of 5 stays 5.
            var descriptorDto = new WebBrowserWindowFlashingDescriptorDto()
            {
                Count = (int)count,
                Options = flashOptions,
                PeriodMs = (int)periodMs
            };

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.ChangeFlashing(_browser.Id, descriptorDto)),
                Log, "Browser {0} Exception while startFlashing", _browser.Id);
        }

        public void stopFlashing()
        {
            Log.InfoFormat("Browser {0} stopFlashing", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.stopFlashing");
            // Clears the flag so a later focus event reports wasActive as false; the stop request
            // is sent either way.
            Interlocked.Exchange(ref _isFlashingActive, 0);
            var descriptorDto = new WebBrowserWindowFlashingDescriptorDto()
            {
                Count = 0,
                PeriodMs = 0,
                Options = WebBrowserWindowFlashingOptions.Stop
            };

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.ChangeFlashing(_browser.Id, descriptorDto)),
                Log, "Browser {0} Exception while stopFlashing", _browser.Id);
        }

        /// <summary>
        /// Stops flashing when the host window regains focus.
        /// </summary>
        internal void StopFlashingIfActiveOnHostFocus(string reason)
        {
            // Exchange clears the flag and returns the old value in one step, so wasActive is true
            // at most once per startFlashing; it is only logged, because a stop descriptor is sent
            // whether or not flashing was active.
            var wasActive = Interlocked.Exchange(ref _isFlashingActive, 0) == 1;
            Log.InfoFormat("Browser {0} stopFlashing on host focus event. reason={1}, wasActive={2}",
                _browser.Id, reason, wasActive);

            var descriptorDto = new WebBrowserWindowFlashingDescriptorDto()
            {
                Count = 0,
                PeriodMs = 0,
                Options = WebBrowserWindowFlashingOptions.Stop
            };

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.ChangeFlashing(_browser.Id, descriptorDto)),
                Log, "Browser {0} Exception while stopFlashing on host focus", _browser.Id);
        }

        public void reportError(string message, string url, int lineNumber)
        {
            Log.InfoFormat("Browser {0} reportError: message='{1}', url='{2}', lineNumber={3}",
                _browser.Id, message, url, lineNumber);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.reportError");
        }

        public void launchApp(string id, string url)
        {
            Log.InfoFormat("Browser {0} launchApp: id={1}, url='{2}'", _browser.Id, id, url);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.launchApp");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.LaunchApp(id, null)),
                Log, "Browser {0} Exception while handling launchApp", _browser.Id);
        }

        public void launchAppWithParameters(string appKey, string parametersJson)
        {
            Log.InfoFormat("Browser {0} launchAppWithParameters: appKey={1}, parameters={2}", _browser.Id, appKey, parametersJson);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.launchAppWithParameters");

            LaunchAppParameters parameters = null;
            try
            {
                // A malformed JSON string leaves parameters null; the launch still goes ahead with
                // null parameters, as in launchApp.
                parameters = JsonConvert.DeserializeObject<LaunchAppParameters>(parametersJson);
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {_browser.Id} Failed to deserialize parameters for launchAppWithParameters, parametersJson={parametersJson}", ex);
            }

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.LaunchApp(appKey, parameters)),
                Log, "Browser {0} Exception while handling launchAppWithParameters", _browser.Id);
        }

        public void openAppMarket()
        {
            Log.InfoFormat("Browser {0} openAppMarket", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.openAppMarket");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.OpenAppMarket()),
                Log, "Browser {0} Exception while handling openAppMarket", _browser.Id);
        }

        public void appDeleted(string id)
        {
            Log.InfoFormat("Browser {0} appDeleted: id={1}", _browser.Id, id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.appDeleted");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.AppDeleted(id)),
                Log, "Browser {0} Exception while handling appDeleted", _browser.Id);
        }

        public void appAdded(string id)
        {
            Log.InfoFormat("Browser {0} appAdded: id={1}", _browser.Id, id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.appAdded");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.AppAdded(id)),
                Log, "Browser {0} Exception while handling appAdded", _browser.Id);
        }

        public void favoritesChanged(string apps)
        {
            Log.InfoFormat("Browser {0} change favorites {1}", _browser.Id, apps);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.favoritesChanged");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.FavoritesChanged(apps)),
                Log, "Browser {0} Exception while handling favoritesChanged", _browser.Id);
        }

        public void reloadApp()
        {
            Log.InfoFormat("Browser {0} reloadApp", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.reloadApp");

            // This and the next two methods pass a format with no browser id to IgnoreAwait, so
            // their failure logs do not say which browser failed.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.ReloadApp(_browser.Id)),
                Log, "Exception while handling reloadApp");
        }

        public void HardReload()
        {
            Log.InfoFormat("Browser {0} HardReload", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.HardReload");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    // The reload script runs on a background task rather than on the calling
                    // thread.
                    _browser.ExecuteJavaScript("HardReload", "window.location.reload(true)");
                }),
                Log, "Exception while handling reloadApp");
        }

        public void samlChanged(string saml)
        {
            Log.InfoFormat("Browser {0} SamlChanged", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.samlChanged");

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.SamlChanged(saml)),
                Log, "Exception while handling samlChanged");
        }

        public void log(string message)
        {
            Log.InfoFormat("Browser {0} has logged a message: {1}", _browser.Id, message);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.log");
            // The message also goes to the console logger under the source name "ab_toolbar.log"
            // with level INFO, so it appears next to the page's own console output.
            _consoleLogger.Log(
                _browser.Id,
                message,
                "ab_toolbar.log",
                -1,
                LogDataLevel.INFO);
        }

        public void onBeforeUnloadCompleted()
        {
            Log.InfoFormat("Browser {0} onBeforeUnloadCompleted", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.onBeforeUnloadCompleted");

            _browser.OnBeforeUnloadCompleted();
        }

        public void onBeforeUnloadDialogSuppressed()
        {
            Log.InfoFormat("Browser {0} onBeforeUnloadDialogSuppressed", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.onBeforeUnloadDialogSuppressed");

            _browser.OnBeforeUnloadDialogSuppressed();
        }

        public void setOnBeforeUnloadResult(string onBeforeUnloadResultId, string onBeforeUnloadResult)
        {
            Log.InfoFormat(
                "Browser {0} setOnBeforeUnloadResult: onBeforeUnloadResultId = {1}, onBeforeUnloadResult = {2}",
                _browser.Id, onBeforeUnloadResultId, onBeforeUnloadResult);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.setOnBeforeUnloadResult");

            // Hands the id and result string to the browser as they are; the browser side matches
            // them to its pending before-unload request.
            _browser.SetOnBeforeUnloadResult(onBeforeUnloadResultId, onBeforeUnloadResult);
        }

        /// <summary>
        /// Simulates a host process crash.
        /// </summary>
        public void crashHost()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.crashHost");

            GCHandle.FromIntPtr(new IntPtr(32323));
        }

        /// <summary>
        /// Simulates a host UI freeze for 1 hour (non-responsive UI).
        /// </summary>
        public void freezeHost()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.freezeHost");
            System.Threading.Thread.Sleep(TimeSpan.FromHours(1));
        }

        public void OnPreferenceChanged(string key)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.OnPreferenceChanged");

            // Whitespace-only keys are rejected before reaching the browser, and the analytics
            // event is already queued at this point.
            if (string.IsNullOrWhiteSpace(key))
            {
                Log.Warn("OnPreferenceChanged invoked with empty key");
                return;
            }

            try
            {
                Log.InfoFormat("Browser {0} registering preference listener for key '{1}'", _browser.Id, key);
                // Registration failures are logged and swallowed, so script cannot tell whether
                // the listener was registered.
                _browser.RegisterPreferenceListener(key);
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in OnPreferenceChanged for key '{key}'", ex);
            }
        }
        
        public void SubscribeZoomChanged()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.subscribeZoomChanged");

            try
            {
                Log.InfoFormat("Browser {0} registering zoom listener", _browser.Id);
                _browser.RegisterZoomListener();
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in SubscribeZoomChanged", ex);
            }
        }

        public void SubscribeSessionLockStateChanged()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.onSessionLockStateChanged");

            try
            {
                Log.InfoFormat("Browser {0} registering session lock listener", _browser.Id);
                _browser.RegisterSessionLockListener();
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in SubscribeSessionLockStateChanged", ex);
            }
        }

        public string setPreference(string key, string value)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.setPreference");

            // Empty keys yield null, the same value script gets on failure or when the adaptor
            // returns no result.
            if (string.IsNullOrWhiteSpace(key)) { Log.Warn("setPreference invoked with empty key"); return null; }
            try
            {
                var op = new PreferencesOperation(PreferencesOperationType.Set, key, value);
                // Waits for the adaptor's answer on the calling thread; GetAwaiter().GetResult()
                // rethrows the original exception rather than an AggregateException, and the catch
                // below turns it into null.
                var result = TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.PerformPreferencesOperation(_browser.Id, op)).GetAwaiter().GetResult();
                return result?.Value;
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in setPreference for key '{key}'", ex);
                return null;
            }
        }

        public string getPreference(string key)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getPreference");

            if (string.IsNullOrWhiteSpace(key)) { Log.Warn("getPreference invoked with empty key"); return null; }
            try
            {
                var op = new PreferencesOperation(PreferencesOperationType.Get, key, null);
                var result = TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.PerformPreferencesOperation(_browser.Id, op)).GetAwaiter().GetResult();
                return result?.Value;
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in getPreference for key '{key}'", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when the adaptor gives no details or the call throws; when
        /// details exist, the adaptor's ReferrerAppKey is returned as is, which may itself be null.
        /// </summary>
        public string getReferrerAppKey()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getReferrerApp");
            var referrerAppKey = string.Empty;
            try
            {
                var dto = TaskHelper.ScheduleOnThreadPool(
                    () => _callbackAdaptor.GetLaunchAppDetails(_browser.Id))
                    .GetAwaiter().GetResult();
                if (dto != null)
                    referrerAppKey = dto.ReferrerAppKey;

                return referrerAppKey;
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getReferrerApp", ex);
                return referrerAppKey;
            }
        }

        /// <summary>
        /// Unlike getReferrerAppKey this awaits the adaptor instead of blocking, and it reports
        /// missing details or failures as the empty JSON object "{}".
        /// </summary>
        public async Task<string> getLaunchAppDetailsAsync()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getLaunchAppDetails");
            try
            {
                var dto = await _callbackAdaptor.GetLaunchAppDetails(_browser.Id);
                if (dto == null)
                {
                    Log.WarnFormat("Browser {0} getLaunchAppDetails returned null", _browser.Id);
                    return "{}";
                }

                // Only these six fields are exposed to script, in camelCase, e.g.
                // {"referrer":...,"referrerAppKey":...,"appKey":...,"appName":...,"appInstanceId":...,"locationName":...}.
                return JsonConvert.SerializeObject(new
                {
                    referrer = dto.Referrer,
                    referrerAppKey = dto.ReferrerAppKey,
                    appKey = dto.AppKey,
                    appName = dto.AppName,
                    appInstanceId = dto.AppInstanceId,
                    locationName = dto.LocationName
                });
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getLaunchAppDetails", ex);
                return "{}";
            }
        }

        public void setCounterBadge(int value, string tooltip)
        {
            Log.InfoFormat("Browser {0} setCounterBadge: value={1}, tooltip='{2}'", _browser.Id, value, tooltip);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.setCounterBadge");

            // A counter badge carries Value and leaves Icon unset; setIconBadge does the reverse.
            var badgeDto = new BrowserBadgeDto()
            {
                Type = BadgeType.Value,
                Tooltip = tooltip,
                Value = value,
            };

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.SetBadge(_browser.Id, badgeDto)),
                Log, "Browser {0} Exception while handling setCounterBadge", _browser.Id);
        }

        public void setIconBadge(string iconType, string tooltip)
        {
            Log.InfoFormat("Browser {0} setIconBadge: iconType={1}, tooltip='{2}'", _browser.Id, iconType, tooltip);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.setIconBadge");

            BadgeIcons icon;
            // Matching is case-insensitive ("Warning" and "warning" both work); any other name is
            // logged as an error and the current badge is left unchanged.
            switch (iconType.ToLower())
            {
                case "ok":
                    icon = BadgeIcons.Ok;
                    break;
                case "info":
                    icon = BadgeIcons.Info;
                    break;
                case "help":
                    icon = BadgeIcons.Help;
                    break;
                case "warning":
                    icon = BadgeIcons.Warning;
                    break;
                case "error":
                    icon = BadgeIcons.Error;
                    break;
                default:
                    Log.Error($"Browser {_browser.Id} attempted to set unknown type of icon: {iconType}");
                    return;
            }

            var badgeDto = new BrowserBadgeDto()
            {
                Type = BadgeType.Icon,
                Tooltip = tooltip,
                Icon = icon,
            };

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.SetBadge(_browser.Id, badgeDto)),
                Log, "Browser {0} Exception while handling setIconBadge", _browser.Id);
        }

        public async Task<string> getBadgeAsync()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getBadge");
            try
            {
                // The badge DTO is serialized with Newtonsoft defaults, so script sees the DTO's
                // own property names, unlike the camelCase object in getLaunchAppDetailsAsync.
                var badgeDto = await _callbackAdaptor.GetBadge(_browser.Id);
                if (badgeDto == null)
                {
                    Log.WarnFormat("Browser {0} getBadge returned null", _browser.Id);
                    return "{}";
                }

                return JsonConvert.SerializeObject(badgeDto);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getBadge", ex);
                return "{}";
            }
        }

        public void removeBadge()
        {
            Log.InfoFormat("Browser {0} removeBadge", _browser.Id);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.removeBadge");

            // A null badge DTO is the signal for removal; there is no separate remove call on the
            // adaptor.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.SetBadge(_browser.Id, null)),
                Log, "Browser {0} Exception while handling removeBadge", _browser.Id);
        }

        /// <summary>
        /// Tries the local details endpoint first and returns its body unchanged on a success
        /// status; a failed status or any exception falls through to building the details from the
        /// host's interop settings.
        /// </summary>
        public async Task<string> getPlexusConnectionDetailsAsync()
        {
            try
            {
                registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getPlexusConnectionDetails");
                var response = await _httpClient.GetAsync("https://plexus.localhost/details").ConfigureAwait(false);

                // Only a success status returns here; a non-success response is neither logged nor
                // thrown, it just falls through to the fallback.
                if (response.IsSuccessStatusCode)
                {
                    // Read the response content as JSON string.
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"Browser {_browser.Id} plexus fallback fetch failed", ex);
            }

            // Settings are fetched afresh from the adaptor here rather than taken from the
            // snapshot made in the constructor.
            var settings = _callbackAdaptor.GetHostSettings().InteropSettings;

            var browserId = "";
            var args = Environment.GetCommandLineArgs();

            foreach (var arg in args)
            {
                if (arg.Contains("="))
                {
                    var parts = arg.Split('=');
                    if (parts[0].Equals(""))
                    {
                        browserId = parts[1];
                        break;
                    }
                }
            }

            // A missing interop settings object and a port of 0 both give the fixed
            // {"status":"unavailable"} reply, so script can detect the fallback failing.
            var wsPort = settings?.WebSocketServerPort ?? 0;
            if (wsPort == 0)
            {
                return "{\"status\":\"unavailable\"}";
            }

            // Only the WebSocket port is filled in; the second settings argument is always null in
            // this path.
            return JsonConvert.SerializeObject(new WebView2PlexusDetailsDto(
                new WebView2PlexusWebSocketSettingsDto(wsPort, null),
                browserId));
        }

        public void registerAnalyticEvent(string analyticEvents)
        {
            // Null or empty payloads are dropped with a warning; any other string is forwarded
            // unparsed, so its format is agreed between script and the adaptor.
            if (string.IsNullOrEmpty(analyticEvents))
            {
                Log.Warn("registerAnalyticEvent invoked with empty payload");
                return;
            }

            var payload = analyticEvents;
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    try
                    {
                        _callbackAdaptor.RegisterAnalyticEvent(payload);
                        Log.InfoFormat("Browser {0} registerAnalyticEvent forwarded", _browser.Id);
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Browser {_browser.Id} Exception while handling registerAnalyticEvent", ex);
                    }
                }),
                Log, "Browser {0} Exception while scheduling registerAnalyticEvent", _browser.Id);
        }

        /// <summary>
        /// Used by nearly every public method as its first step, so an analytics event is recorded
        /// even when the call's input is later rejected; adaptor errors are caught inside the task,
        /// and IgnoreAwait only reports scheduling failures.
        /// </summary>
        private void registerAPIAnalyticEvent(string @object, string context)
        {
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    try
                    {
                        _callbackAdaptor.RegisterAPIAnalyticEvent(@object, context);
                        Log.InfoFormat("Browser {0} registerAPIAnalyticEvent forwarded", _browser.Id);
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"Browser {_browser.Id} Exception while handling registerAPIAnalyticEvent", ex);
                    }
                }),
                Log, "Browser {0} Exception while scheduling registerAPIAnalyticEvent", _browser.Id);
        }


        /// <summary>
        /// Returns the browser's UI area ID as string
        /// </summary>
        public async Task<string> getHostAreaIdAsync()
        {
            Log.Info("getHostAreaIdAsync called");
            try
            {
                // The area id is converted with ToString; any failure becomes an empty string,
                // which script must treat as "unknown".
                return (await _browser.GetHostAreaIdAsync()).ToString();
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getHostAreaIdAsync", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets tab status color for the tab, hosting current browser.
        /// </summary>
        public void setTabStatusColor(string tabStatusColor)
        {
            try
            {
                registerAPIAnalyticEvent("JSAPI", "ab_toolbar.setTabStatusColor");

                // The analytics event is recorded before this check, so empty calls are still
                // counted.
                if (string.IsNullOrWhiteSpace(tabStatusColor))
                {
                    Log.WarnFormat("Browser {0} setTabStatusColor invoked with empty value", _browser.Id);
                    return;
                }

                TabStatusColor color;
                // Names are matched case-insensitively against six fixed values; anything else is
                // logged and no color change is sent.
                switch (tabStatusColor.ToLower())
                {
                    case "status-aquamarine": color = TabStatusColor.StatusAquamarine; break;
                    case "status-blue":       color = TabStatusColor.StatusBlue;       break;
                    case "status-brown":      color = TabStatusColor.StatusBrown;      break;
                    case "status-green":      color = TabStatusColor.StatusGreen;      break;
                    case "status-purple":     color = TabStatusColor.StatusPurple;     break;
                    case "status-red":        color = TabStatusColor.StatusRed;        break;
                    default:
                        Log.Error($"Browser {_browser.Id} attempted to set unknown tab status color: {tabStatusColor}");
                        return;
                }

                Log.InfoFormat("Browser {0} setTabStatusColor => {1}", _browser.Id, color);

                // The adaptor call is fire-and-forget with its own try/catch; the outer catch only
                // covers failures that happen before scheduling.
                TaskHelper.IgnoreAwait(
                    TaskHelper.ScheduleOnThreadPool(() =>
                    {
                        try
                        {
                            _callbackAdaptor.SetTabStatusColor(_browser.Id, color);
                            Log.InfoFormat("Browser {0} SetTabStatusColor {1}", _browser.Id, tabStatusColor);
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"Browser {_browser.Id} Exception while handling SetTabStatusColor", ex);
                        }
                    }),
                    Log, "Browser {0} Exception while scheduling SetTabStatusColor", _browser.Id);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in setTabStatusColor('{tabStatusColor}')", ex);
            }
        }

        public string[] addTag(string tag)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.addTag");

            // Null and whitespace are rejected separately only to log different messages; both
            // return null, which script cannot tell apart from a failed call.
            if (tag == null) { Log.Warn("addTag invoked with null"); return null; }
            if (string.IsNullOrWhiteSpace(tag)) { Log.Warn("addTag invoked with empty or whitespace tag"); return null; }
            try
            {
                var op = new AppTagsOperation(AppTagsOperationType.Add, tag);
                var result = TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.PerformAppTagsOperation(_browser.Id, op)).GetAwaiter().GetResult();
                // A successful call with no result gives an empty array, so null from these tag
                // methods always means rejected input or an exception, never "no tags".
                return result?.Tags ?? new string[0];
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in addTag('{tag}')", ex);
                return null;
            }
        }

        public string[] removeTag(string tag)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.removeTag");

            if (tag == null) { Log.Warn("removeTag invoked with null"); return null; }
            if (string.IsNullOrWhiteSpace(tag)) { Log.Warn("removeTag invoked with empty or whitespace tag"); return null; }

            try
            {
                var op = new AppTagsOperation(AppTagsOperationType.Remove, tag);
                var result = TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.PerformAppTagsOperation(_browser.Id, op)).GetAwaiter().GetResult();
                return result?.Tags ?? new string[0];
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in removeTag('{tag}')", ex);
                return null;
            }
        }

        public string[] getAppTags()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getAppTags");
            try
            {
                // Get passes a null tag; the operation type alone tells the adaptor to return the
                // current tags.
                var op = new AppTagsOperation(AppTagsOperationType.Get, null);
                var result = TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.PerformAppTagsOperation(_browser.Id, op)).GetAwaiter().GetResult();
                return result?.Tags ?? new string[0];
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getAppTags", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the JSON-serialized web app details for the given app key.
        /// </summary>
        public string getWebAppDetailsSync(string appKey, string appConfig)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getWebAppDetails");

            if (string.IsNullOrWhiteSpace(appKey)) { Log.Warn("getWebAppDetails invoked with empty appKey"); return null; }
            try
            {
                // Calls the adaptor synchronously on the script's calling thread, with no
                // thread-pool hand-off as in the other Sync methods.
                var dto = _callbackAdaptor.GetWebAppDetails(appKey, appConfig);
                // Null from the adaptor gives null, as do an empty appKey and an exception, so
                // script gets either full JSON or null.
                if (dto == null) { Log.WarnFormat("Browser {0} getWebAppDetails returned null for appKey='{1}'", _browser.Id, appKey); return null; }
                var json = JsonConvert.SerializeObject(dto);
                Log.InfoFormat("Browser {0} getWebAppDetails => {1} bytes", _browser.Id, json?.Length ?? 0);
                return json;
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getWebAppDetails('{appKey}','{appConfig}')", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns array of permissions granted for given domain
        /// </summary>
        public async Task<string[]> getPermissions(string domain)
        {
            Log.InfoFormat("Browser {0} getPermissions: domain='{1}'", _browser.Id, domain);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getPermissions");

            // Every problem path, whether empty domain, null result or exception, yields an empty
            // array, so script can always iterate the result.
            if (string.IsNullOrWhiteSpace(domain))
            {
                Log.Warn("getPermissions invoked with empty domain");
                return new string[0];
            }

            try
            {
                var permissions = await _callbackAdaptor.GetPermissions(domain).ConfigureAwait(false);
                return permissions ?? new string[0];
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getPermissions('{domain}')", ex);
                return new string[0];
            }
        }

        /// <summary>
        /// Opens specified url in system default browser
        /// </summary>
        public void openInSystemBrowser(string url)
        {
            Log.InfoFormat("Browser {0} OpenInSystemBrowser({1})", _browser.Id, url);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.openInSystemBrowser");

            if (string.IsNullOrWhiteSpace(url)) { Log.Warn("OpenInSystemBrowser received empty url"); return; }
            // Only absolute URLs pass; a relative value such as "/page" is rejected with a warning
            // before any scheme check.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) { Log.Warn("Format of url: " + url + " isn't correct"); return; }
            string scheme = uri.Scheme;
            if (scheme == "http" || scheme == "https")
            {
                try
                {
                    System.Diagnostics.Process.Start(uri.AbsoluteUri);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Exception during attempt to open url {0} in system browser", ex, uri.AbsoluteUri);
                }
            }
            else
            {
                Log.InfoFormat("Unexpected url scheme {0}. OpenInSystemBrowser supports only http and https schemes", scheme);
            }
        }

        public string showDialogSync(string dialogDescriptorJson)
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.showDialog");

            // Every failure path of this method returns "none", the same string as a dialog closed
            // with no button, so script sees one fallback value.
            if (string.IsNullOrWhiteSpace(dialogDescriptorJson))
            {
                Log.Warn($"Browser {_browser.Id} showDialog invoked with empty descriptor");
                return "none";
            }

            WebView2DialogDescriptor descriptor;
            try
            {
                descriptor = JsonConvert.DeserializeObject<WebView2DialogDescriptor>(dialogDescriptorJson);
                if (descriptor == null)
                {
                    Log.Warn($"Browser {_browser.Id} showDialog parsed null descriptor");
                    return "none";
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} showDialog failed to parse descriptor JSON", ex);
                return "none";
            }

            try
            {
                Log.InfoFormat("Browser {0} showDialog: title='{1}', button={2}, image={3}",
                    _browser.Id, descriptor.Title, descriptor.Button, descriptor.Image);

                // Blocks the calling thread until the dialog closes and its MessageBoxResult comes
                // back.
                var result = TaskHelper.ScheduleOnThreadPool(() => _browser.ShowDialog(descriptor)).GetAwaiter().GetResult();

                // Only OK, Cancel, Yes and No get their own lowercase strings; None and any other
                // result collapse to "none".
                switch (result)
                {
                    case MessageBoxResult.OK:
                        return "ok";
                    case MessageBoxResult.Cancel:
                        return "cancel";
                    case MessageBoxResult.Yes:
                        return "yes";
                    case MessageBoxResult.No:
                        return "no";
                    case MessageBoxResult.None:
                        return "none";
                    default:
                        return "none";
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception while showing dialog", ex);
                return "none";
            }
        }

        public string getServerLocationSync()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.getServerLocation");
            try
            {
                // Determine internal mode from args
                bool isInternal = false;
                var isInternalArg = CommandLineArgumentParser.GetCommandLineArgumentValue("toolbar.isInternal");
                // isInternal is true only for the value "true" in any letter case; a missing,
                // empty or other value such as "1" leaves it false.
                if (!string.IsNullOrWhiteSpace(isInternalArg) && isInternalArg.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    isInternal = true;
                }

                var location = CommandLineArgumentParser.GetCommandLineArgumentValue("toolbar.location");
                var environment = CommandLineArgumentParser.GetCommandLineArgumentValue("toolbar.environment");
                var networkSpecific = CommandLineArgumentParser.GetCommandLineArgumentValue("toolbar.networkspecific");
                // Missing arguments become empty strings, so the JSON always has all four keys,
                // e.g. {"isInternal":false,"location":"","environment":"","networkSpecific":""}.
                return JsonConvert.SerializeObject(new
                {
                    isInternal,
                    location = location ?? "",
                    environment = environment ?? "",
                    networkSpecific = networkSpecific ?? ""
                });
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in getServerLocation", ex);
                return null;
            }
        }

        public string clipboardReadText()
        {
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.clipboard.readText()");
            try
            {
                // WPF clipboard access needs an STA thread and can fail while another process
                // holds the clipboard; any such exception is logged and null is returned.
                return Clipboard.GetText();
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in clipboardReadText", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns a JSON array of {mime, data} objects, one per clipboard format whose data is a
        /// string; it records no analytics event and reports an empty clipboard or any outer
        /// failure as "[]".
        /// </summary>
        public string clipboardReadMimeText()
        {
            try
            {
                var dataObject = Clipboard.GetDataObject();
                if (dataObject == null)
                {
                    return "[]";
                }

                var formats = dataObject.GetFormats();
                var results = new List<object>();

                foreach (var format in formats)
                {
                    try
                    {
                        // Formats whose data is not a string, such as images, are skipped, and a
                        // format that throws is logged and skipped so the rest are still read.
                        var data = dataObject.GetData(format) as string;
                        if (data != null)
                        {
                            results.Add(new
                            {
                                mime = format,
                                data = data
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to extract {format}", ex);
                    }
                }

                return JsonConvert.SerializeObject(results);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception in clipboardReadMimeText", ex);
                return "[]";
            }
        }

        public bool isWebSsoAvailable()
        {
            // Reads the settings snapshot taken at construction; settings changed later on the
            // host side are not seen here.
            return _webBrowserHostSettings.IsWebSsoAvailable;
        }

        public bool isCidpAvailable()
        {
            return _webBrowserHostSettings.IsCidpAvailable;
        }

        public void registerSharedWorker(string url)
        {
            Log.InfoFormat("Browser {0} registerSharedWorker: url='{1}'", _browser.Id, url);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.registerSharedWorker");
            if (string.IsNullOrWhiteSpace(url))
            {
                Log.WarnFormat("Browser {0} registerSharedWorker invoked with empty url", _browser.Id);
                return;
            }

            try
            {
                // Associates the worker URL with this browser's id in the console logger registry,
                // which lets worker console output be tied to this browser.
                _consoleLoggerRegistry.RegisterSharedWorker(url, _browser.Id);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} failed to register SharedWorker url '{url}'", ex);
            }
        }

        public void createMenuItem(string descriptorJson)
        {
            Log.InfoFormat("Browser {0} createMenuItem: descriptor='{1}'", _browser.Id, descriptorJson);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.createMenuItem");

            string exception = null;
            // An empty or null descriptor does not count as an error: it yields an empty
            // descriptor, so the item is created with null type, title and keys, order 0, and
            // tracked under the empty-string key.
            var jsParameters = ReadMenuItemJsDescriptor(descriptorJson, ref exception);
            if (!string.IsNullOrEmpty(exception))
            {
                Log.WarnFormat("Browser {0} addSeparator received invalid descriptor: {1}", _browser.Id, exception);
                return;
            }

            // The icon is decoded again here; ReadMenuItemJsDescriptor has already rejected
            // invalid base64, so this conversion only sees strings that decoded once.
            var itemCreateMessage = new WebBrowserMenuItemCreateMessageDto
            {
                ItemType = jsParameters.Type,
                Title = jsParameters.Title,
                PngIconBytes = string.IsNullOrEmpty(jsParameters.Base64PngIcon)
                    ? null
                    : Convert.FromBase64String(jsParameters.Base64PngIcon),
                KeyDescriptor =
                {
                    ParentKey = jsParameters.MenuItemKeyDescriptor.ParentKey,
                    Key = jsParameters.MenuItemKeyDescriptor.Key
                },
                Order = jsParameters.Order.GetValueOrDefault()
            };

            // Blocks until the adaptor reports whether it created the item; the item is tracked
            // only on success.
            var createResult = TaskHelper.ScheduleOnThreadPool(() =>
                _callbackAdaptor.TryCreateMenuItem(_browser.Id, itemCreateMessage)).GetAwaiter().GetResult();

            if (createResult)
            {
                // Null keys are stored as empty strings because ConcurrentDictionary rejects null
                // keys; a second create with the same key overwrites the tracked parent.
                _menuItems[jsParameters.MenuItemKeyDescriptor.Key ?? string.Empty] =
                    jsParameters.MenuItemKeyDescriptor.ParentKey ?? string.Empty;
            }
        }

        /// <summary>
        /// Removes every menu item this browser registered from the host. Invoked on navigation.
        /// </summary>
        public void ClearMenuItems()
        {
            // All failures during cleanup are logged and swallowed, since the caller is navigation
            // rather than script.
            try
            {
                // A snapshot is taken, then each entry is removed individually, so items added
                // while this runs are not lost from tracking.
                var tracked = _menuItems.ToArray();
                if (tracked.Length == 0)
                {
                    return;
                }

                foreach (var pair in tracked)
                {
                    _menuItems.TryRemove(pair.Key, out var _);
                }

                // Only entries whose parent is not itself tracked are sent. For example, tracked A
                // with parent "", B with parent A and C with parent B give keys {A, B, C}; only
                // A's parent is outside that set, so one message for A is sent.
                var keys = new HashSet<string>(tracked.Select(x => x.Key));
                var itemRemoveMessages = tracked
                    .Where(x => !keys.Contains(x.Value))
                    .Select(x => new WebBrowserMenuItemKeyMessageDto
                    {
                        Key = x.Key,
                        ParentKey = x.Value
                    })
                    .ToArray();

                Log.InfoFormat("Browser {0} clearing {1} menu item(s) on navigation", _browser.Id, itemRemoveMessages.Length);

                _callbackAdaptor.TryRemoveMenuItems(_browser.Id, itemRemoveMessages);
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} failed to clear menu items", ex);
            }
        }

        /// <summary>
        /// Removes the key and then, recursively, every tracked entry whose parent is that key. For
        /// example, with B under A and C under B, removing A also removes B and then C; an entry
        /// already removed ends the recursion, so a parent cycle cannot loop forever.
        /// </summary>
        private void RemoveTrackedMenuItem(string key)
        {
            if (!_menuItems.TryRemove(key, out _))
            {
                return;
            }

            foreach (var descendantKey in _menuItems.Where(x => x.Value == key).Select(x => x.Key).ToArray())
            {
                RemoveTrackedMenuItem(descendantKey);
            }
        }

        public void removeMenuItem(string descriptorJson)
        {
            Log.InfoFormat("Browser {0} removeMenuItem: descriptor='{1}'", _browser.Id, descriptorJson);
            registerAPIAnalyticEvent("JSAPI", "ab_toolbar.removeMenuItem");

            string exception = null;
            var jsParameters = ReadMenuItemJsDescriptor(descriptorJson, ref exception);
            if (!string.IsNullOrEmpty(exception))
            {
                Log.WarnFormat("Browser {0} removeMenuItem received invalid descriptor: {1}", _browser.Id, exception);
                return;
            }

            // An empty descriptor JSON parses to a descriptor with no key, so it is rejected here
            // rather than sent to the host.
            if (jsParameters.MenuItemKeyDescriptor == null || string.IsNullOrWhiteSpace(jsParameters.MenuItemKeyDescriptor.Key))
            {
                Log.WarnFormat("Browser {0} removeMenuItem received invalid key descriptor", _browser.Id);
                return;
            }

            var itemRemoveMessage = new WebBrowserMenuItemKeyMessageDto
            {
                ParentKey = jsParameters.MenuItemKeyDescriptor.ParentKey,
                Key = jsParameters.MenuItemKeyDescriptor.Key
            };

            try
            {
                // Tracking is updated before the host call, and only one remove message for the
                // named item is sent; descendants are dropped from tracking but get no messages of
                // their own.
                RemoveTrackedMenuItem(jsParameters.MenuItemKeyDescriptor.Key);

                TaskHelper.ScheduleOnThreadPool(
                    () => _callbackAdaptor.TryRemoveMenuItems(_browser.Id, new[] { itemRemoveMessage }))
                    .GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Log.Error($"Browser {_browser.Id} Exception while handling removeMenuItem", ex);
            }
        }

        /// <summary>
        /// Always returns a descriptor object, never null; problems are reported through the ref
        /// string, which callers test for null or empty to decide whether to go on.
        /// </summary>
        private JsMenuItemDescriptorObject ReadMenuItemJsDescriptor(string descriptorJson, ref string exception)
        {
            // Empty input is treated as "no options", not as an error, so the ref string stays
            // unset.
            if (string.IsNullOrWhiteSpace(descriptorJson))
            {
                // Return empty descriptor so downstream code can handle default values.
                return new JsMenuItemDescriptorObject();
            }

            JsMenuItemDescriptorObject parameters;
            try
            {
                // A JSON literal null deserializes to null and is replaced with an empty
                // descriptor; only JsonException is caught, so other exceptions pass through to
                // the caller.
                parameters = JsonConvert.DeserializeObject<JsMenuItemDescriptorObject>(descriptorJson) ?? new JsMenuItemDescriptorObject();
            }
            catch (JsonException e)
            {
                exception = $"Function expects single argument that describes menu item: {e.Message}";
                return new JsMenuItemDescriptorObject();
            }

            // A bad icon still returns the parsed descriptor but sets the error text, which makes
            // createMenuItem and removeMenuItem stop before using it.
            if (!string.IsNullOrEmpty(parameters.Base64PngIcon))
            {
                try
                {
                    // Validate and decode; result discarded because we only care about exceptions here.
                    Convert.FromBase64String(parameters.Base64PngIcon);
                }
                catch (FormatException)
                {
                    exception = "Function expects png icon encoded as base64 string";
                }
            }

            return parameters;
        }
    }
}
