/*
 * Implements the web browser service contracts for an Internet Explorer host as one WCF service
 * instance that takes concurrent calls. Browsers come from the injected factory, are initialized
 * with a URL on the thread pool and are then kept in a concurrent dictionary keyed by id, where
 * later calls (JavaScript, try-close, before-close, close) look them up and log a warning when the
 * id is absent. Paired Begin/End methods follow the APM pattern: a Task is wrapped with ToApm, and
 * the End half casts the IAsyncResult back to read its result, so failures surface there.
 * Fire-and-forget calls go through IgnoreAwait, so their exceptions are only logged. Many contract
 * members are not supported here and either throw or log a warning.
 */
using Autofac;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Shell.Contracts.Modularity;


namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    
    /// <summary>
    /// Single instance with Multiple concurrency means every client shares this object and its
    /// dictionary, and calls may run in parallel, which is why the browser map is a
    /// ConcurrentDictionary.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class IEWebBrowserService : IWebBrowserService, IWebBrowserDownloadService, IRendererCallbackHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<IEWebBrowserService>();
        private readonly IIEBrowserFactory _ieBrowserFactory;
        /// <summary>
        /// Maps browser id to the live IEBrowser. In this class only BeginCreateWebBrowser adds
        /// entries and only CloseWebBrowser removes them; authentication browsers are never stored
        /// here.
        /// </summary>
        private readonly ConcurrentDictionary<int, IEBrowser> _browsers = new ConcurrentDictionary<int, IEBrowser>();
        
        public IEWebBrowserService(IIEBrowserFactory ieBrowserFactory)
        {
            _ieBrowserFactory = ieBrowserFactory;
        }

        /// <summary>
        /// Returns at once. The cookie is written to IE later on a thread-pool task that carries
        /// the correlation ID, and a failure there is only logged with the cookie, never reported
        /// to the caller.
        /// </summary>
        public void SetCookie(Cookie cookie)
        {
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                Log.InfoFormat("Setting cookie {0}", cookie);
                CookieHelper.SetCookieToIE(cookie);
            }, CancellationToken.None), Log, "Exception while setting cookie {0} to browser", cookie);
        }

        public void DeleteCookie(string name, string url)
        {
        }

        /// <summary>
        /// The browser is created by the factory and awaited through Initialize before it is
        /// registered. If Initialize throws, nothing is stored and the exception reaches the caller
        /// through EndCreateWebBrowser. The result DTO carries the browser's id and window handle.
        /// </summary>
        public IAsyncResult BeginCreateWebBrowser(WebBrowserStartParametersDto startParameters, AsyncCallback asyncCallback, object asyncState)
        {
            return
                TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    Log.InfoFormat("Browser {0} creating with initial url '{1}'", startParameters.BrowserId, startParameters.Url);

                    var browser = _ieBrowserFactory.Create(startParameters.BrowserId);

                    await browser.Initialize(startParameters.Url);

                    // Keyed by browser.Id rather than the requested id; indexer assignment
                    // replaces any existing entry with the same key.
                    _browsers[browser.Id] = browser;

                    Log.InfoFormat("Browser {0} successfully created", browser.Id);

                    return new WebBrowserDto
                    {
                        Id = browser.Id,
                        Hwnd = browser.Hwnd
                    };
                }).ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// Result blocks until the task ends and rethrows a failure as an AggregateException, which
        /// is logged and then rethrown to the WCF caller.
        /// </summary>
        public WebBrowserDto EndCreateWebBrowser(IAsyncResult completedTask)
        {
            try
            {
                Log.TraceFormat("End creating new browser");

                return ((Task<WebBrowserDto>)completedTask).Result;
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while creating new browser", e);
                throw;
            }
        }

        /// <summary>
        /// No browser is created: the parameters are wrapped in an already-completed task so that
        /// EndPreloadWebBrowser can echo the requested BrowserId back.
        /// </summary>
        public IAsyncResult BeginPreloadWebBrowser(WebBrowserPreloadParametersDto parameters, AsyncCallback asyncCallback, object asyncState)
        {
            Log.TraceFormat($"Begin preloading new browser {parameters.BrowserId} URL: {parameters.Url}");
            return Task.FromResult(parameters).ToApm(asyncCallback, asyncState);
        }

        public int EndPreloadWebBrowser(IAsyncResult completedTask)
        {
            var result = ((Task<WebBrowserPreloadParametersDto>) completedTask).Result;
            Log.TraceFormat($"Preloaded new browser {result.BrowserId} URL: {result.Url}");
            return result.BrowserId;
        }

        /// <summary>
        /// Uses a temporary authentication browser: it is initialized with the authenticated URL,
        /// the CTSESSION cookie is read for that URL's authority, and the browser is disposed
        /// before the result is returned. The cookie value may be null when IE holds no such
        /// cookie.
        /// </summary>
        public IAsyncResult BeginAuthenticate(AuthenticationParametersDto parameters, AsyncCallback asyncCallback, object asyncState)
        {
            return
                TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    Log.InfoFormat("Browser {0} creating with authenticated url '{1}'", parameters.BrowserId, parameters.AuthenticatedUrl);

                    var browser = _ieBrowserFactory.CreateAuthenticationBrowser(parameters.BrowserId);

                    await browser.Initialize(parameters.AuthenticatedUrl);

                    Log.InfoFormat("Browser {0} successfully created", browser.Id);

                    string cookie = GetCtCookieValue(new Uri(parameters.AuthenticatedUrl).GetLeftPart(UriPartial.Authority));

                    // Only the length is logged, never the cookie value; a null cookie logs length
                    // 0.
                    Log.InfoFormat("Browser {0} - Cookie (length={1}) received. Closing", browser.Id, cookie?.Length ?? 0);

                    browser.Dispose();

                    return new AuthenticationResult(cookie);
                }).ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// Reads IE's cookies for the given URI through WinApis and picks CTSESSION by name; the
        /// CookieCollection name indexer yields null when the cookie is absent, so the method
        /// returns null in that case.
        /// </summary>
        private static string GetCtCookieValue(string authenticationDomainUri)
        {
            Uri uri = new Uri(authenticationDomainUri);
            CookieContainer cookieContainer = WinApis.GetUriCookieContainer(uri);
            var cookies = cookieContainer.GetCookies(uri);
            return cookies["CTSESSION"]?.Value;
        }

        /// <summary>
        /// Same unwrapping as EndCreateWebBrowser.
        /// </summary>
        public AuthenticationResult EndAuthenticate(IAsyncResult completedTask)
        {
            try
            {
                Log.TraceFormat("End authenticating browser");

                return ((Task<AuthenticationResult>)completedTask).Result;
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while authenticating browser", e);
                throw;
            }
        }
        public IAsyncResult BeginNavigateAndReadCookie(NavigateAndReadCookieParametersDto parameters, AsyncCallback asyncCallback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public string EndNavigateAndReadCookie(IAsyncResult completedTask)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns before the browser is closed. TryRemove both removes and hands back the entry
        /// atomically, so when two close calls race for one id, only one of them gets the browser
        /// and disposes it. The other logs a warning.
        /// </summary>
        public void CloseWebBrowser(int id)
        {
            Log.InfoFormat("Browser {0} closing", id);
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() =>
            {
                IEBrowser browser;

                if (_browsers.TryRemove(id, out browser))
                {
                    browser.Dispose();

                    Log.InfoFormat("Browser {0} successfully closed", id);
                }
                else
                {
                    Log.WarnFormat("Browser {0} failed to close: browser is not currently opened", id);
                }
            }, CancellationToken.None), Log, "Browser {0} exception while closing", id);
        }

        public void ExecuteJavaScript(int id, string javaScript)
        {
            // At Info level only the id is logged; the full script body is written only when trace
            // logging is on.
            if (!Log.IsTraceEnabled)
                Log.InfoFormat("Browser {0} ExecuteJavaScript", id);

            Log.TraceFormat("Browser {0} ExecuteJavaScript:\n{1}", id, javaScript);

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() =>
            {
                Log.TraceFormat("Browser {0} executing javascript", id);
                IEBrowser browser;

                if (_browsers.TryGetValue(id, out browser))
                {
                    
                    // The label is the script's first line, shortened by TruncateLongString to a
                    // limit of 25; for "init();\nrun();" it is built from "init();".
                    string scriptDescription = javaScript.Split('\n')[0].TruncateLongString(25);
                    browser.ExecuteJavaScript(scriptDescription, javaScript);

                    Log.InfoFormat("Browser {0} successfully executed javascript", id);
                }
                else
                {
                    Log.WarnFormat("Browser {0} failed to execute javascript: browser is not currently opened", id);
                }
            }, CancellationToken.None), Log,"Exception while closing browser {0}", id);
        }

        /// <summary>
        /// Dispatcher.CurrentDispatcher resolves to the dispatcher of the thread that runs the
        /// action, so the action is handed to ScheduleInMainContext rather than run on the calling
        /// WCF thread.
        /// </summary>
        public void Shutdown()
        {
            Action invokeShutdown = () =>
            {
                Log.InfoFormat("Invoking shutdown");
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            };

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleInMainContext(invokeShutdown), Log, "Exception while invoking shutdown");
        }

        /// <summary>
        /// Returns whatever TryClose reports for a known browser. An unknown id yields true, so a
        /// missing browser counts as closable. The entry is not removed here; removal happens only
        /// in CloseWebBrowser.
        /// </summary>
        public IAsyncResult BeginTryCloseWebBrowser(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            return
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    Log.InfoFormat("Browser {0} trying to close", browserId);

                    IEBrowser browser;

                    if (_browsers.TryGetValue(browserId, out browser))
                    {
                        return browser.TryClose();
                    }
                    
                    Log.WarnFormat("Browser {0} failed to execute try close: browser is not currently opened", browserId);
                    return true;

                }).ToApm(asyncCallback, asyncState);
        }

        public bool EndTryCloseWebBrowser(IAsyncResult completedTask)
        {
            try
            {
                Log.TraceFormat("End closing web browser");

                return ((Task<bool>) completedTask).Result;
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while closing web browser", e);
                throw;
            }
        }

        public void OnDialogClosed(WebBrowserDialogResultDto result)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This and the other settings calls below log a warning and return normally, whereas calls
        /// such as OnDialogClosed throw NotSupportedException.
        /// </summary>
        public void OnMenuCommandExecuted(WebBrowserMenuCommandExecutedDto result)
        {
            Log.Warn("OnMenuCommandExecuted method is not supported in IE");
        }

        public void CancelDownload(int browserId, uint downloadId)
        {
            throw new NotSupportedException();
        }

        public void ReloadPage(int browserId)
        {
            throw new NotSupportedException();
        }

        public void OpenSupportContacts(int browserId)
        {
            throw new NotSupportedException();
        }

        public void OnPreferenceUpdated(PreferenceUpdateDto update)
        {
            Log.Warn("OnPreferenceUpdated method is not supported in IE");
        }

        public void SetContainerKey(int browserId, WebBrowserContainerKeyDto containerKey)
        {
            Log.Warn("SetContainerKey method is not supported in IE");
        }

        public void SetHostAreaId(int browserId, UiKey hostAreaId)
        {
            Log.Warn("SetHostAreaId method is not supported in IE");
        }

        public void SetLayout(int browserId, string contentState)
        {
            Log.Warn("SetLayout method is not supported in IE");
        }

        public void SetDefaultLayout(int browserId, bool skipIfAlreadyExists)
        {
            Log.Warn("SetDefaultLayout method is not supported in IE");
        }

        /// <summary>
        /// Answers with an already-completed task holding GetLayoutResponse.Failed, so EndGetLayout
        /// returns Failed without throwing.
        /// </summary>
        public IAsyncResult BeginGetLayout(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            Log.Warn("BeginGetLayout method is not supported in IE");
            return Task.FromResult(GetLayoutResponse.Failed).ToApm(asyncCallback, asyncState);
        }

        public GetLayoutResponse EndGetLayout(IAsyncResult completedTask)
        {
            return ((Task<GetLayoutResponse>) completedTask).Result;
        }

        public void OnApplicationVersionUpdated(int browserId)
        {
            Log.Warn("OnApplicationVersionUpdated method is not supported in IE");
        }

        /// <summary>
        /// Returns the string produced by InvokeOnBeforeClose for a known browser, or null when the
        /// id is not registered.
        /// </summary>
        public IAsyncResult BeginInvokeOnBeforeClose(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            return
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    Log.InfoFormat("Browser {0} trying to close", browserId);

                    IEBrowser browser;

                    if (_browsers.TryGetValue(browserId, out browser))
                    {
                        return browser.InvokeOnBeforeClose();
                    }

                    Log.WarnFormat(
                        "Browser {0} failed to execute InvokeOnBeforeClose: browser is not currently opened", browserId);
                    return null;

                }).ToApm(asyncCallback, asyncState);
        }

        /// <summary>
        /// Unwrapping goes through TaskHelper.EndAsyncResultTask, which is given a message for the
        /// failure case.
        /// </summary>
        public string EndInvokeOnBeforeClose(IAsyncResult completedTask)
        {
            Log.Debug("EndInvokeOnBeforeClose executed");
            return TaskHelper.EndAsyncResultTask<string>(completedTask, "Error while invoking before close");
        }

        /// <summary>
        /// There is nothing to do before closing in this host, so an already-completed task is
        /// returned.
        /// </summary>
        public IAsyncResult BeginPerformClosingAction(int browserId, AsyncCallback asyncCallback, object asyncState)
        {
            return TaskHelper.CompletedTask.ToApm(asyncCallback, asyncState);
        }

        public void EndPerformClosingAction(IAsyncResult completedTask)
        {
            Log.Debug("EndPerformClosingAction executed");
            TaskHelper.EndAsyncResultTask(completedTask, "Error while calling EndPerformClosingAction");
        }

        public void RegisterAnalyticEvent(int cefBrowserId, string analyticEvents)
        {
            throw new NotImplementedException();
        }

        public void RegisterAPIAnalyticEvent(int cefBrowserId, string @object, string context)
        {
            throw new NotImplementedException();
        }
    }
}
