/*
 * Hosts WebView2 browser instances behind the web browser service contracts. Every registered
 * browser lives in one id-keyed concurrent map that commands, callbacks and the cross-window relay
 * look up. The WCF behavior makes one instance serve concurrent calls, so shared state sits in a
 * ConcurrentDictionary or behind locks. Most commands are scheduled on the thread pool and return
 * at once, with exceptions only logged. Begin/End pairs wrap a Task through ToApm, and the
 * matching End casts the IAsyncResult back to read Result. Cookies gathered by SetCookie seed each
 * browser created afterwards, while authentication browsers stay outside the map and the first one
 * is kept until Dispose.
 */
using Common.Logging;

using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.CrossWindow;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.LightweightPopup;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    [ManualRegistration]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal partial class WebView2WebBrowserService : IWebBrowserService, IWebBrowserDownloadService, IRendererCallbackHandler
    {
        /// <summary>
        /// One static logger for the class; it is also handed to IgnoreAwait so background failures
        /// are logged under the same name.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<WebView2WebBrowserService>();
        
        /// <summary>
        /// Every browser comes from here, with separate factory methods for regular, authentication
        /// and popup browsers.
        /// </summary>
        private readonly IWebView2BrowserFactory _webView2BrowserFactory;

        /// <summary>
        /// Keyed by browser id; created, authenticated-later and popup browsers all share this map,
        /// and removal happens only in CloseWebBrowser.
        /// </summary>
        private readonly ConcurrentDictionary<int, WebView2Browser> _browsers = new ConcurrentDictionary<int, WebView2Browser>();
        /// <summary>
        /// Only SetCookie and GetCookies take _cookieLock around it; the create, authenticate and
        /// popup paths hand it to browsers directly.
        /// </summary>
        private readonly CookieCollection _cookieCollection;

        /// <summary>
        /// Receives the dialog results that OnDialogClosed forwards unchanged.
        /// </summary>
        private readonly IWebView2DialogResolver _webView2DialogResolver;
        /// <summary>
        /// This service only writes to the cache, keyed by browser id, and does not check that the
        /// browser is in _browsers.
        /// </summary>
        private readonly IContainerKeyCache _containerKeyCache;
        /// <summary>
        /// Written by SetHostAreaId the same way as the container key cache, with no check against
        /// _browsers.
        /// </summary>
        private readonly IHostAreaIdCache _hostAreaIdCache;
        /// <summary>
        /// Analytic events are forwarded here without the browser id they arrived with.
        /// </summary>
        private readonly IWebBrowserHostCallbackAdaptor _webBrowserServiceCallbackAdaptor;
        private readonly Lazy<WebBrowserHostSettings> _webBrowserHostSettings;
        /// <summary>
        /// The popup host is created on first use in OpenPopup, not when the service is
        /// constructed.
        /// </summary>
        private readonly Lazy<WebView2LightweightPopupHost> _lightweightPopupHost;

        /// <summary>
        /// Guards the cookie collection for SetCookie's add and GetCookies' read of the reference.
        /// </summary>
        private readonly object _cookieLock = new object();
        /// <summary>
        /// A SemaphoreSlim rather than lock because the holder awaits inside BeginAuthenticate's
        /// finally block.
        /// </summary>
        private readonly SemaphoreSlim _dummyBrowserLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Serializes Dispose calls so the check and the set of _disposed cannot interleave.
        /// </summary>
        private readonly object _disposeLock = new object();

        /// <summary>
        /// Keeps the first authentication browser alive instead of disposing it; later ones are
        /// disposed. Released only in Dispose.
        /// </summary>
        private WebView2Browser _dummyBrowser;
        /// <summary>
        /// Set once in Dispose and never reset; it is checked only by Dispose itself.
        /// </summary>
        private bool _disposed;

        public WebView2WebBrowserService(
            IWebView2DialogResolver webView2DialogResolver,
            IWebView2BrowserFactory webView2BrowserFactory,
            IContainerKeyCache containerKeyCache,
            IHostAreaIdCache hostAreaIdCache,
            IWebBrowserHostCallbackAdaptor webBrowserServiceCallbackAdaptor,
            Func<WebBrowserHostSettings> webBrowserHostSettingsFactory,
            Lazy<WebView2LightweightPopupHost> lightweightPopupHost
            )
        {
            _webView2DialogResolver = webView2DialogResolver;
            _webView2BrowserFactory = webView2BrowserFactory;
            // Cookies added through SetCookie accumulate here and seed every browser created
            // afterwards; browsers created earlier never see later cookies.
            _cookieCollection = new CookieCollection();

            _containerKeyCache = containerKeyCache;
            _hostAreaIdCache = hostAreaIdCache;
            _webBrowserServiceCallbackAdaptor = webBrowserServiceCallbackAdaptor;
            // Only the factory is stored here. Lazy's default thread-safe mode runs it once, on
            // the first Value access.
            _webBrowserHostSettings = new Lazy<WebBrowserHostSettings>(webBrowserHostSettingsFactory);
            _lightweightPopupHost = lightweightPopupHost;

            // Lets cross-window messages look up live browsers by id through this service's
            // registry.
            CrossWindowMessageRelay.Instance.Configure(GetBrowser);
        }

        /// <summary>
        /// The cookie must not be null, because its properties are read for the log before the lock
        /// is taken.
        /// </summary>
        public void SetCookie(Cookie cookie)
        {
            Log.InfoFormat("Set cookie {0} Domain:{1} Path:{2}", cookie.Name, cookie.Domain, cookie.GetUri());
            lock (_cookieLock)
            {
                _cookieCollection.Add(cookie);
            }
        }

        /// <summary>
        /// The lock guards only the read of the reference; callers get the live collection, not a
        /// copy, so enumerating it can race with SetCookie.
        /// </summary>
        internal CookieCollection GetCookies()
        {
            lock (_cookieLock)
            {
                return _cookieCollection;
            }
        }

        /// <summary>
        /// Indexer assignment overwrites any browser already registered under the same id without
        /// disposing it.
        /// </summary>
        internal void RegisterPopupBrowser(int id, WebView2Browser browser)
        {
            _browsers[id] = browser;
            Log.InfoFormat("RegisterPopupBrowser: browser {0} registered", id);
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown or already closed id.
        /// </summary>
        internal WebView2Browser GetBrowser(int id)
        {
            return _browsers.TryGetValue(id, out var browser) ? browser : null;
        }

        #region IWebView2WebBrowserService implementation

        /// <summary>
        /// The work runs on the thread pool. The returned IAsyncResult is the task adapted by
        /// ToApm, and EndCreateWebBrowser casts it back to Task&lt;WebBrowserDto&gt;, so it must
        /// receive the object this method returned.
        /// </summary>
        public IAsyncResult BeginCreateWebBrowser(WebBrowserStartParametersDto startParameters,
            AsyncCallback asyncCallback, object asyncState)
        {
            var createWebBrowserTask = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.InfoFormat("WebView2Browser {0} creating with initial url:'{1}' OrigUrl:{2}",
                    startParameters.BrowserId, startParameters.Url, startParameters.OrigUrl);

                // The factory takes the caller's BrowserId, and the map key below is browser.Id,
                // which the returned DTO echoes back.
                var browser = _webView2BrowserFactory.Create(startParameters.BrowserId);
                // Application metadata, zoom and analytic-injection settings travel to the browser
                // through this descriptor. OrigUrl is not a constructor argument, so it is set
                // afterwards.
                var descriptor = new BrowserApplicationDescriptor(
                    startParameters.LogFolder,
                    startParameters.AppInstanceId,
                    startParameters.Url,
                    startParameters.AppKey,
                    startParameters.AppName,
                    startParameters.EnvironmentVariables,
                    startParameters.ZoomScale,
                    startParameters.AnalyticInjection);

                descriptor.OrigUrl = startParameters.OrigUrl;

                // Cookies must be set before Initialize so the first navigation already carries
                // them. The collection is passed without taking _cookieLock.
                browser.SetInitialCookies(_cookieCollection);

                await browser.Initialize(startParameters.Url, descriptor);

                // Registered only after Initialize succeeds, so a failed creation leaves nothing
                // in the map and commands for that id log "not found".
                _browsers[browser.Id] = browser;
                Log.InfoFormat("WebView2Browser {0} successfully created", browser.Id);

                // The reply carries the id and the native window handle, both read after
                // Initialize has completed.
                return new WebBrowserDto() { Id = browser.Id, Hwnd = browser.Hwnd };
            });

            return createWebBrowserTask.ToApm(asyncCallback, asyncState);
        }

        public WebBrowserDto EndCreateWebBrowser(IAsyncResult completedTask)
        {
            try
            {
                Log.TraceFormat("End creating new WebView2 browser");
                // Result rethrows a faulted task wrapped in AggregateException; the catch logs it
                // and rethrows unchanged.
                return ((Task<WebBrowserDto>)completedTask).Result;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while creating new WebView2 browser", ex);
                throw;
            }
        }

        /// <summary>
        /// No work is done here; the start parameters are echoed back so End returns the same
        /// BrowserId.
        /// </summary>
        public IAsyncResult BeginPreloadWebBrowser(WebBrowserPreloadParametersDto parameters, AsyncCallback asyncCallback, object asyncState)
        {
            Log.TraceFormat($"Begin preloading new WebView2 browser {parameters.BrowserId}");
            return Task.FromResult(parameters).ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// The cast matches the Task.FromResult created in BeginPreloadWebBrowser, so End returns
        /// the BrowserId given to Begin.
        /// </summary>
        public int EndPreloadWebBrowser(IAsyncResult completedTask)
        {
            var parameters = ((Task<WebBrowserPreloadParametersDto>)completedTask).Result;
            Log.TraceFormat($"Preloaded new WebView2 browser {parameters.BrowserId}");

            return parameters.BrowserId;
        }

        /// <summary>
        /// Loads the authenticated URL in a throwaway browser, reads its session cookie and returns
        /// the value. Whether Initialize or the cookie read succeeds or throws, the outer finally
        /// still runs, so each authentication browser is either kept as _dummyBrowser or disposed.
        /// Any fault then reaches EndAuthenticate.
        /// </summary>
        public IAsyncResult BeginAuthenticate(AuthenticationParametersDto parameters, AsyncCallback asyncCallback, object asyncState)
        {
            var createWebBrowserTask = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.InfoFormat("WebView2Browser {0} creating with authenticated url '{1}'", parameters.BrowserId, parameters.AuthenticatedUrl);

                // The authentication browser is never added to _browsers, so close, reload and
                // JavaScript calls cannot reach it by id.
                var browser = _webView2BrowserFactory.CreateAuthenticationBrowser(parameters.BrowserId);
                try
                {
                    // Authentication browsers are seeded with the same accumulated cookies as
                    // regular ones.
                    browser.SetInitialCookies(_cookieCollection);

                    // App key, name and instance id are empty, there are no environment variables,
                    // zoom is null and analytic injection is off. Only the log folder and the URL
                    // come from the parameters.
                    var descriptor = new BrowserApplicationDescriptor(
                        parameters.LogFolder,
                        string.Empty,
                        parameters.AuthenticatedUrl,
                        string.Empty,
                        string.Empty,
                        new Dictionary<string, string>(),
                        null,
                        false)
                    {
                        OrigUrl = parameters.AuthenticatedUrl,
                    };

                    await browser.Initialize(parameters.AuthenticatedUrl, descriptor);

                    Log.InfoFormat("WebView2Browser {0} successfully created for authentication", browser.Id);
                    // A missing cookie yields null here and the length logs as 0; the result still
                    // carries the null value.
                    var sessionCookieValue = await browser.GetCookieValueAsync(parameters.AuthenticatedUrl, "CTSESSION");
                    Log.InfoFormat("WebView2Browser {0} - Cookie (length={1}) received. Closing", browser.Id, sessionCookieValue?.Length ?? 0);

                    return new AuthenticationResult(sessionCookieValue);
                }
                finally
                {
                    await _dummyBrowserLock.WaitAsync();

                    try
                    {
                        // Example: the first authentication to reach this point finds the field
                        // null and keeps its browser alive. A second one finds it set and disposes
                        // its own browser.
                        if (_dummyBrowser == null)
                        {
                            _dummyBrowser = browser;
                        }
                        else
                        {
                            browser.Dispose();
                        }
                    }
                    finally
                    {
                        _dummyBrowserLock.Release();
                    }
                }
            });

            return createWebBrowserTask.ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// Idempotent: only the first call disposes the kept authentication browser. Browsers in
        /// _browsers are not touched here.
        /// </summary>
        public void Dispose()
        {
            lock (_disposeLock)
            {
                if (_disposed)
                {
                    return;
                }

                // The null-conditional covers a service on which no authentication ever reached
                // the finally block.
                _dummyBrowser?.Dispose();
                _dummyBrowser = null;

                _disposed = true;
            }
        }

        /// <summary>
        /// A fault from either the body or the finally of BeginAuthenticate surfaces here through
        /// Result, is logged and is rethrown.
        /// </summary>
        public AuthenticationResult EndAuthenticate(IAsyncResult completedTask)
        {
            try
            {
                Log.TraceFormat("End authenticating WebView2 browser");
                return ((Task<AuthenticationResult>)completedTask).Result;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while authenticating WebView2 browser", ex);
                throw;
            }
        }

        /// <summary>
        /// TryRemove is atomic. If two closes for the same id race, only one gets the browser and
        /// disposes it, and the other logs the "not currently opened" warning.
        /// </summary>
        public void CloseWebBrowser(int id)
        {
            Log.InfoFormat("WebView2Browser {0} closing", id);
            // Close runs in the background; the caller returns before disposal and any exception
            // is only logged.
            var closeTask = TaskHelper.ScheduleOnThreadPool(() =>
            {
                if (_browsers.TryRemove(id, out var browser))
                {
                    // The relay entry is dropped before Dispose so no message is routed to a
                    // browser being torn down.
                    CrossWindowMessageRelay.Instance.RemoveBrowser(id);
                    browser.Dispose();
                    Log.InfoFormat("WebView2Browser {0} successfully closed", id);
                    return;
                }

                Log.WarnFormat("WebView2Browser {0} failed to close: browser is not currently opened", id);
            });

            // IgnoreAwait attaches the logging of any exception with the id, so the
            // fire-and-forget task is not left unobserved.
            closeTask.IgnoreAwait(Log, "WebView2Browser {0} exception while closing", id);
        }

        public void ExecuteJavaScript(int id, string javaScript)
        {
            // At Info level only the id is logged; the script body, which can be long, appears
            // only when Trace is enabled.
            if (!Log.IsTraceEnabled)
            {
                Log.InfoFormat("WebView2Browser {0} ExecuteJavaScript", id);
            }
            Log.TraceFormat("WebView2Browser {0} ExecuteJavaScript:\n{1}", id, javaScript);

            // The caller gets no result from the script. An unknown id only produces a warning,
            // and execution happens later on a pool thread.
            var executeJavaScriptTask = TaskHelper.ScheduleOnThreadPool(() =>
            {
                Log.TraceFormat("WebView2Browser {0} executing javascript", id);
                if (_browsers.TryGetValue(id, out var browser))
                {
                    browser.ExecuteJavaScript(string.Empty, javaScript);
                    Log.InfoFormat("WebView2Browser {0} successfully executed javascript", id);
                    return;
                }

                Log.WarnFormat("WebView2Browser {0} failed to execute javascript: browser is not currently opened", id);
            });

            executeJavaScriptTask.IgnoreAwait(Log, "Exception while executing javascript in WebView2Browser {0}", id);
        }

        public void Shutdown()
        {
            // Dispatcher.CurrentDispatcher is resolved inside the action, so it must run on the
            // main context to stop that thread's dispatcher rather than a pool thread's.
            Action shutdownAction = () =>
            {
                Log.InfoFormat("Invoking shutdown for WebView2");
                System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
            };

            // The shutdown is only requested. This method returns without waiting, and a failure
            // is only logged.
            TaskHelper
                .IgnoreAwait(TaskHelper.ScheduleInMainContext(shutdownAction, CancellationToken.None),
                    Log,
                    "Exception while invoking shutdown for WebView2");
        }

        /// <summary>
        /// Reports true even when the browser is unknown; only an exception turns the result into
        /// false.
        /// </summary>
        public IAsyncResult BeginTryCloseWebBrowser(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            var invokeTryCloseTask = TaskHelper.ScheduleOnThreadPool(() =>
            {
                Log.InfoFormat("WebView2Browser {0} trying to close", browserId);

                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    // TryClose's outcome does not change the reply, which is true once the call
                    // returns.
                    browser.TryClose();
                    return true;
                }

                Log.WarnFormat("WebView2Browser {0} failed to execute try close: browser is not currently opened", browserId);

                return true;
            });

            return invokeTryCloseTask.ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// Unlike the other End methods here, a fault is logged and turned into false instead of
        /// being rethrown.
        /// </summary>
        public bool EndTryCloseWebBrowser(IAsyncResult completedTask)
        {
            try
            {
                Log.TraceFormat("End closing WebView2 browser");
                return ((Task<bool>)completedTask).Result;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while closing WebView2 browser", ex);
                return false;
            }
        }

        #endregion

        #region IRendererCallbackHandler implementation

        /// <summary>
        /// The resolver gets the result untouched. Interpolation logs it through its ToString.
        /// </summary>
        public void OnDialogClosed(WebBrowserDialogResultDto result)
        {
            Log.Debug($"OnDialogClosed {result}");
            _webView2DialogResolver.OnDialogClosed(result);
        }

        public void OnMenuCommandExecuted(WebBrowserMenuCommandExecutedDto result)
        {
            Log.Debug($"OnMenuCommandExecuted {result}");
            // A null result is dropped, so browsers are never called with a missing command key.
            if (result is null)
            {
                return;
            }

            // Broadcast to every open browser; each decides whether the command key concerns it.
            foreach (var browser in _browsers.Values)
            {
                // This loop runs synchronously on the caller's thread, and an exception from one
                // browser stops the loop for the rest.
                browser.OnMenuCommandExecuted(result.CommandKey);
            }
        }

        #endregion

        #region IWebBrowserHostCallbackHandler implementation

        public void ReloadPage(int browserId)
        {
            Log.InfoFormat("WebView2Browser {0} reload page", browserId);
            var setDefinedCookiesTask = TaskHelper.ScheduleOnThreadPool(() =>
            {
                // A missing id is only logged, and the reload itself happens later on a pool
                // thread.
                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    browser.Reload();
                    return;
                }

                Log.WarnFormat("WebView2Browser {0} failed to reload: browser not found", browserId);

            });

            setDefinedCookiesTask.IgnoreAwait(Log, "WebView2Browser {0} exception while reloading", browserId);
        }

        /// <summary>
        /// This runs synchronously on the calling thread, unlike reload. An unknown browser id is
        /// only logged.
        /// </summary>
        public void CancelDownload(int browserId, uint downloadId)
        {
            Log.InfoFormat("WebView2Browser {0} cancel download {1}", browserId, downloadId);
            if (_browsers.TryGetValue(browserId, out var browser))
            {
                browser.CancelDownload(downloadId);
                return;
            }

            Log.WarnFormat("WebView2Browser {0} failed to cancel download: browser not found", browserId);
        }

        /// <summary>
        /// cefBrowserId is accepted but not passed on, so events are not attributed to a browser
        /// here.
        /// </summary>
        public void RegisterAnalyticEvent(int cefBrowserId, string analyticEvents)
        {
            _webBrowserServiceCallbackAdaptor.RegisterAnalyticEvent(analyticEvents);
        }

        /// <summary>
        /// As with RegisterAnalyticEvent, the browser id is dropped and only the object and context
        /// are forwarded.
        /// </summary>
        public void RegisterAPIAnalyticEvent(int cefBrowserId, string @object, string context)
        {
            _webBrowserServiceCallbackAdaptor.RegisterAPIAnalyticEvent(@object, context);
        }

        public void OpenSupportContacts(int browserId)
        {
            Log.InfoFormat("WebView2Browser {0} open support contacts", browserId);
            // Same fire-and-forget shape as ReloadPage: lookup and call happen on a pool thread,
            // and a missing id only warns.
            var openSupportContactsTask = TaskHelper.ScheduleOnThreadPool(() =>
            {
                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    browser.OpenSupportContacts();
                    return;
                }

                Log.WarnFormat("WebView2Browser {0} failed to open support contacts: browser not found", browserId);

            });

            openSupportContactsTask.IgnoreAwait(Log, "WebView2Browser {0} exception while opening support contacts", browserId);
        }

        #endregion

        /// <summary>
        /// The popup browser is created, seeded with cookies, initialized and registered before the
        /// popup host is asked to open it. If creation or initialization throws, the host is never
        /// called and the exception is only logged.
        /// </summary>
        public void OpenPopup(OpenPopupRequestDto openPopupRequestDto)
        {
            Log.InfoFormat("WebView2Browser OpenPopup for browserId={0}", openPopupRequestDto.PopupBrowserId);
            var openPopupTask = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                var browser = _webView2BrowserFactory.CreatePopupBrowser(openPopupRequestDto.PopupBrowserId);
                // Popups get the cookies accumulated so far, like regular browsers.
                browser.SetInitialCookies(_cookieCollection);
                // Popups start with the default title in place of a URL and no descriptor; the
                // popup host takes over once the browser is registered.
                await browser.Initialize(openPopupRequestDto.DefaultTitle, null);
                // Once registered, the popup is reachable by id through commands, the cross-window
                // relay and CloseWebBrowser.
                _browsers[browser.Id] = browser;
                Log.InfoFormat("WebView2 popup browser {0} initialized, handing off to LightweightPopupHost", browser.Id);

                // Lazy.Value creates the popup host on first use, from the pool thread running
                // this task.
                _lightweightPopupHost.Value.OpenPopup(openPopupRequestDto);
            });

            openPopupTask.IgnoreAwait(Log, "Exception while opening WebView2 popup browser {0}", openPopupRequestDto.PopupBrowserId);
        }

        public void OnPreferenceUpdated(PreferenceUpdateDto update)
        {
            // A null update is logged and ignored rather than passed to browsers.
            if (update is null)
            {
                Log.Warn("OnPreferenceUpdated received null update");
                return;
            }

            // The try encloses the whole loop, so an exception from one browser ends notification
            // for the remaining ones and is logged as a warning.
            try
            {
                // Enumerating a ConcurrentDictionary is safe while browsers are added or removed;
                // changes made meanwhile may or may not be seen.
                foreach (var browserEntry in _browsers)
                {
                    var browser = browserEntry.Value;
                    // Entries can be null because RegisterPopupBrowser stores whatever value it is
                    // given. Only browsers that declare interest in the key are notified.
                    if (browser is not null && browser.IsInterestedInPreference(update.Key))
                    {
                        browser.NotifyPreferenceUpdated(update.Key, update.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Exception while notifying preference update to WebView2 browsers", ex);
            }
        }

        public void SetContainerKey(int browserId, WebBrowserContainerKeyDto containerKey)
        {
            Log.Debug($"SetContainerKey for browser {browserId} - {containerKey}");
            // The key is stored even when no browser with this id exists yet.
            _containerKeyCache.SetWebBrowserContainerKey(browserId, containerKey);
        }
        public void SetHostAreaId(int browserId, UiKey hostAreaId)
        {
            Log.Debug($"{nameof(SetHostAreaId)} for browser {browserId} - {hostAreaId}");
            _hostAreaIdCache.SetWebBrowserHostAreaId(browserId, hostAreaId);
        }
        public void SetLayout(int browserId, string contentState)
        {
            if (_browsers.TryGetValue(browserId, out var browser))
            {
                // Runs synchronously on the calling thread, unlike most browser commands here.
                Log.Debug($"SetLayout for WebView2 browser {browserId}: length={contentState?.Length} {contentState.TruncateLongString(50)}");
                // The layout call happens only when the id is found. Otherwise a warning is logged
                // and nothing is applied.
                browser.MagnetoSetLayout(contentState);
            }
            else
            {
                Log.Warn($"SetLayout failed: WebView2 browser {browserId} not found");
            }
        }
        public void SetDefaultLayout(int browserId, bool skipIfAlreadyExists)
        {
            if (_browsers.TryGetValue(browserId, out var browser))
            {
                Log.Debug($"SetDefaultLayout for WebView2 browser {browserId} {nameof(skipIfAlreadyExists)}={skipIfAlreadyExists}");
                // skipIfAlreadyExists is passed through unchanged, and the browser decides what to
                // skip.
                browser.MagnetoSetDefaultLayout(skipIfAlreadyExists);
            }
            else
            {
                Log.Warn($"SetDefaultLayout failed: WebView2 browser {browserId} not found");
            }
        }
        public IAsyncResult BeginGetLayout(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            var task = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.Debug($"BeginGetLayout for WebView2 browser {browserId}");

                // When the browser exists, its layout task is awaited, and any exception it throws
                // faults this task and reaches EndGetLayout.
                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    var result = await browser.MagnetoGetLayout();
                    Log.Debug($"BeginGetLayout for WebView2 browser {browserId} completed with result {result}");
                    return result;
                }

                Log.Warn($"BeginGetLayout failed: WebView2 browser {browserId} not found");
                // An unknown id yields GetLayoutResponse.Failed rather than a fault.
                return GetLayoutResponse.Failed;
            });

            return task.ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// There is no catch here, so a faulted task surfaces as the AggregateException thrown by
        /// Result, without being logged in this method.
        /// </summary>
        public GetLayoutResponse EndGetLayout(IAsyncResult completedTask)
        {
            return ((Task<GetLayoutResponse>)completedTask).Result;
        }

        public void OnApplicationVersionUpdated(int browserId)
        {
            // Fire-and-forget like the other notifications: a missing id warns and exceptions are
            // only logged.
            var notifyApplicationVersionUpdatedTask = TaskHelper.ScheduleOnThreadPool(() =>
            {
                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    browser.NotifyApplicationVersionUpdated();
                    Log.InfoFormat("WebView2Browser {0} successfully notified application version updated", browserId);
                    return;
                }

                Log.WarnFormat("WebView2Browser {0} failed to notify application version updated: browser not found", browserId);
            });

            notifyApplicationVersionUpdatedTask.IgnoreAwait(Log, "WebView2Browser {0} exception while notifying application version updated", browserId);
        }

        /// <summary>
        /// The string produced by the browser's before-close handler is passed back through
        /// EndInvokeOnBeforeClose.
        /// </summary>
        public IAsyncResult BeginInvokeOnBeforeClose(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            var invokeOnBeforeCloseTask = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.InfoFormat("WebView2Browser {0} trying to close", browserId);

                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    Log.Debug($"Browser found {nameof(BeginInvokeOnBeforeClose)} for browser {browserId}");
                    return await browser.InvokeOnBeforeClose();
                }

                Log.WarnFormat("WebView2Browser {0} failed to execute InvokeOnBeforeClose: browser is not currently opened", browserId);

                // Null means no browser with this id was open.
                return null;
            });

            return invokeOnBeforeCloseTask.ToApm(asyncCallback, asyncState);
        }

        public string EndInvokeOnBeforeClose(IAsyncResult completedTask)
        {
            Log.Debug("EndInvokeOnBeforeClose executed");
            // Unwrapping goes through TaskHelper.EndAsyncResultTask with an error message, instead
            // of the direct Result casts used by the earlier End methods.
            return TaskHelper.EndAsyncResultTask<string>(completedTask, "Error while getting InvokeOnBeforeClose result");
        }

        public IAsyncResult BeginPerformClosingAction(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            Log.Debug($"BeginPerformClosingAction executed");
            // The task carries no result. An unknown id completes it normally after a warning, so
            // End sees success.
            var task = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.Debug($"{nameof(BeginPerformClosingAction)} for browser {browserId}");
                if (_browsers.TryGetValue(browserId, out var browser))
                {
                    await browser.PerformClosingAction();
                }
                else
                {
                    Log.WarnFormat("WebView2Browser {0} failed to invoke PerformClosingAction: browser is not currently opened", browserId);
                }
            });

            return task.ToApm(asyncCallback, asyncState);
        }

        public void EndPerformClosingAction(IAsyncResult completedTask)
        {
            Log.Debug($"EndPerformClosingAction executed");
            // The non-generic overload is used because the Begin task returns no value.
            TaskHelper.EndAsyncResultTask(completedTask, "Error while calling EndPerformClosingAction");
        }

        internal void NotifySessionLockStateChanged(bool isLocked)
        {
            // Count is taken when the message is logged. Browsers added or removed during the loop
            // can make the number notified differ.
            Log.InfoFormat("NotifySessionLockStateChanged: isLocked={0}, broadcasting to {1} browser(s)", isLocked, _browsers.Count);
            // Each browser is guarded separately so one failure does not stop the rest from being
            // notified.
            foreach (var browserEntry in _browsers)
            {
                var browser = browserEntry.Value;
                try
                {
                    browser.NotifySessionLockStateChanged(isLocked);
                }
                catch (Exception ex)
                {
                    Log.Warn($"Browser {browser.Id} NotifySessionLockStateChanged failed", ex);
                }
            }
        }

        #region APIv7

        /// <summary>
        /// Accepted for contract compatibility only; nothing is deleted.
        /// </summary>
        public void DeleteCookie(string name, string url)
        {
            // Only a warning is logged, and no browser or stored cookie is touched.
            Log.Warn("DeleteCookie method is not supported in WebView2");
        }

        public IAsyncResult BeginNavigateAndReadCookie(NavigateAndReadCookieParametersDto parameters, AsyncCallback asyncCallback, object asyncState)
        {
            Log.Warn("BeginNavigateAndReadCookie method is not supported in WebView2");
            // Completes at once with null so callers of the asynchronous pair still finish
            // normally.
            return Task.FromResult<string>(null).ToApm(asyncCallback, asyncState);
        }

        public string EndNavigateAndReadCookie(IAsyncResult completedTask)
        {
            Log.Warn("EndNavigateAndReadCookie method is not supported in WebView2");
            // This returns the null result stored by BeginNavigateAndReadCookie when it is given
            // that method's IAsyncResult.
            return ((Task<string>)completedTask).Result;
        }

        #endregion
    }
}
