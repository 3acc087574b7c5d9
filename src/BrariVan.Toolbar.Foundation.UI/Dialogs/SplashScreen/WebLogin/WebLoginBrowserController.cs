/*
 * Drives the embedded browser through a web sign-in and turns the result into a session.
 * PerformWebLogin sets per-login state, hooks the browser events and navigates to the configured
 * login page. It returns a task that an event handler completes later. After each finished
 * main-frame navigation, the login script is injected and the controller looks for a CTSESSION
 * cookie; the first cookie found is exchanged with the authentication service for the session. If
 * the login page itself fails to load, alternative login URIs are probed in parallel while the UI
 * callback is suspended, and the first reachable one is opened. Any other load failure, or no
 * reachable fallback, faults the task with a LoginException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    internal class WebLoginBrowserController : IWebLoginBrowserController
    {
        /// <summary>
        /// Completed navigations to this URL trigger neither the login script nor the cookie check.
        /// </summary>
        private const string AboutBlank = "about:blank";

        private readonly IAuthenticationServiceClient _authenticationServiceClient;
        private readonly IToolbarContext _toolbarContext;
        private readonly ICheckConnectivityService _checkConnectivityService;
        private readonly ISuspendableBrowserCallbackWrapperFactory _suspendableBrowserCallbackWrapperFactory;
        private readonly ICommandLineArguments _commandLineArguments;

        /// <summary>
        /// Completed either by TryAuthenticate with the session or by SetError with a
        /// LoginException; a new one is created for each PerformWebLogin call.
        /// </summary>
        private TaskCompletionSource<ISession> _taskCompletionSource;
        private LoginType _loginType;
        private LoginScope _loginScope;
        /// <summary>
        /// Holds 0 or 1 and is set through Interlocked so that only one cookie exchange runs per
        /// login attempt; PerformWebLogin resets it to 0.
        /// </summary>
        private int _authenticating;
        /// <summary>
        /// Holds 0 or 1; the first successful fallback check swaps it to 1 and is the only one that
        /// navigates.
        /// </summary>
        private int _fallbackUsedMarker;
        private ISuspendableBrowserCallback _suspendableBrowserCallback;

        /// <summary>
        /// Last URL seen starting in the top-level main frame; OnAuthenticate looks up credentials
        /// for this URL.
        /// </summary>
        private string _navigatingUrl;
        /// <summary>
        /// Login page URL for this attempt. Navigate errors on this exact URL, compared
        /// case-insensitively, trigger the fallbacks; errors on any other URL fail the login.
        /// </summary>
        private string _initialUrl;
        private static readonly ILog Log = LogManager.GetLogger<WebLoginBrowserController>();

        /// <summary>
        /// Starts with a no-op handler, so it can be invoked without a null check when nothing has
        /// subscribed.
        /// </summary>
        public event Action<WebLoginState> StateChanged = _ => { };

        public WebLoginBrowserController(IAuthenticationServiceClient authenticationServiceClient,
            IToolbarContext toolbarContext,
            ICheckConnectivityService checkConnectivityService,
            ISuspendableBrowserCallbackWrapperFactory suspendableBrowserCallbackWrapperFactory,
            ICommandLineArguments commandLineArguments)
        {
            _authenticationServiceClient = authenticationServiceClient;
            _toolbarContext = toolbarContext;
            _checkConnectivityService = checkConnectivityService;
            _suspendableBrowserCallbackWrapperFactory = suspendableBrowserCallbackWrapperFactory;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Login type and scope are stored in fields because the event handlers that finish the
        /// login read them later. The returned task stays pending until a cookie exchange or an
        /// error completes it. Cancelling the token calls ResetCtCookie but does not itself
        /// complete the task.
        /// </summary>
        public Task<ISession> PerformWebLogin(IWebLoginBrowserCallback browserCallback, IComWebBrowser browser, AuthSettings authSettings,
            LoginSettings loginSettings, CancellationToken cancellationToken)
        {
            _loginType = loginSettings.LoginType;
            _loginScope = authSettings.LoginScope;

            _suspendableBrowserCallback = _suspendableBrowserCallbackWrapperFactory.Create(browserCallback);

            cancellationToken.Register(ResetCtCookie);

            // A second call while the previous task is still pending throws. An earlier task that
            // has completed, faulted or been cancelled lets a new attempt start.
            if (_taskCompletionSource != null && !_taskCompletionSource.Task.IsCanceled && !_taskCompletionSource.Task.IsCompleted)
            {
                throw new InvalidOperationException("Operation PerformWebLogin called twice");
            }

            _taskCompletionSource = new TaskCompletionSource<ISession>();
            // Both flags go back to 0 so this attempt can exchange a cookie and use a fallback
            // again, even if an earlier attempt already did.
            Interlocked.Exchange(ref _authenticating, 0);
            Interlocked.Exchange(ref _fallbackUsedMarker, 0);

            _initialUrl = GetLoginUrl(loginSettings);

            // The scripting object receives the suspendable wrapper rather than the raw callback,
            // so Suspend and Resume govern what reaches the caller through it.
            browser.ObjectForScripting = new IEScriptingObject(_suspendableBrowserCallback,
                loginSettings.InitialUserName, loginSettings.LoginType, authSettings.KeepLastUser, loginSettings.Message,
                loginSettings.Password, loginSettings.Command);

            browser.NavigateError += BrowserOnNavigateError;
            browser.BeforeNavigate2 += OnBeforeNavigate;
            browser.NavigateComplete2 += BrowserOnNavigated;
            browser.NewWindow3 += BrowserOnNewWindow3;
            browser.Authenticate += OnAuthenticate;

            // A forced status code from the command line replaces the login page with a
            // status-code test URL. Because that URL differs from _initialUrl, a load failure
            // there goes straight to SetError instead of the fallbacks.
            string url = _commandLineArguments.ForcedWebLoginStatusCode.HasValue
                ? $"https://httpstat.us/{_commandLineArguments.ForcedWebLoginStatusCode.Value}"
                : _initialUrl;
            browser.Navigate(url);
            return _taskCompletionSource.Task;
        }

        private string GetLoginUrl(LoginSettings loginSettings)
        {
            // AzureMFA opens its own login URI; every other login type uses the web SSO login URI.
            if (loginSettings.LoginType == LoginType.AzureMFA)
            {
                return GetWebLoginConfig().AzureMfaLoginUri.ToString();
            }

            return GetWebLoginConfig().WebSsoLoginUri.ToString();
        }

        private void OnBeforeNavigate(object sender, BeforeNavigate2EventArgs e)
        {
            Log.DebugFormat("OnBeforeNavigate: isTopLevel={0}, frame='{1}', url='{2}'", e.IsTopLevel, e.Frame, e.Url);
            // Only top-level navigations with no frame name are recorded, so frame loads do not
            // overwrite the main-page URL that OnAuthenticate uses.
            if (e.IsTopLevel && string.IsNullOrEmpty(e.Frame))
            {
                _navigatingUrl = e.Url;
                Log.InfoFormat("Starting loading url '{0}' in the main frame", _navigatingUrl);
            }
        }

        private void OnAuthenticate(object sender, AuthenticateEventArgs e)
        {
            Log.DebugFormat("OnAuthenticate(uri='{0}')", _navigatingUrl);
            try
            {
                // A URL that is null or can't be parsed is passed on as a null Uri rather than
                // stopping the credential lookup.
                if (!Uri.TryCreate(_navigatingUrl, UriKind.Absolute, out Uri uri))
                {
                    Log.TraceFormat("OnAuthenticate: cannot parse uri '{0}'. Using null instead", _navigatingUrl);
                    uri = null;
                }

                Log.TraceFormat("OnAuthenticate: looking for network credential for uri '{0}'", _navigatingUrl);

                NetworkCredential networkCredential = null;
                // Proxy credentials are tried first. Default credentials are used when there is no
                // proxy, the proxy has no credentials, or the proxy credential has an empty user
                // name.
                if (WebRequest.DefaultWebProxy != null && WebRequest.DefaultWebProxy.Credentials != null)
                {
                    networkCredential = WebRequest.DefaultWebProxy.Credentials.GetCredential(uri, "basic");
                }

                if (networkCredential == null || string.IsNullOrEmpty(networkCredential.UserName))
                {
                    networkCredential = CredentialCache.DefaultCredentials.GetCredential(uri, "basic");
                }

                if (networkCredential != null && !string.IsNullOrEmpty(networkCredential.UserName))
                {
                    string username = networkCredential.UserName;
                    if (!string.IsNullOrEmpty(networkCredential.Domain))
                    {
                        username = networkCredential.Domain + "\\" + username;
                    }

                    e.username = username;
                    e.password = networkCredential.Password;
                    // Credentials are filled in and the event is marked handled only when a
                    // non-empty user name was found; otherwise the event is left unhandled and a
                    // warning is logged.
                    e.handled = true;
                    Log.TraceFormat("OnAuthenticate: found network credential. UserName: {0}, Password: {1}", username,
                        string.IsNullOrEmpty(networkCredential.Password) ? string.Empty : "*");
                }
                else
                {
                    Log.WarnFormat("OnAuthenticate: unable to find network credential for url '{0}'", _navigatingUrl);
                }
            }
            catch (Exception exception)
            {
                Log.ErrorFormat("OnAuthenticate: exception occurred", exception);
            }
        }

        /// <summary>
        /// This handler is async void, so awaited failures have to be caught inside it; the
        /// fallback branch turns any exception into SetError.
        /// </summary>
        private async void BrowserOnNavigateError(object sender, NavigateErrorEventArgs e)
        {
            var err = e.statuscode;
            Log.Info($"Browser error {err} ({(int)err}) for url '{e.url}'");

            // Errors reported with status OK are ignored.
            if ((int)e.statuscode == (int)HttpStatusCode.OK)
            {
                return;
            }

            var browser = (IComWebBrowser)sender;

            // Only a failure of the login page itself can use the fallbacks; an error on any other
            // URL fails the login directly.
            if (string.Equals(e.url, _initialUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                // For AzureMFA these three codes fail straight away without trying fallbacks;
                // SetError maps them to specific error types.
                var isBadRequestOrNotFoundOrInternalServerError = e.statuscode == WinInetErrors.HTTP_STATUS_BAD_REQUEST || e.statuscode == WinInetErrors.HTTP_STATUS_NOT_FOUND || e.statuscode == WinInetErrors.HTTP_STATUS_SERVER_ERROR;
                if (_loginType == LoginType.AzureMFA && isBadRequestOrNotFoundOrInternalServerError)
                {
                    SetError(err, browser, e.url);
                }
                else
                {
                    try
                    {
                        Log.InfoFormat("Default web login page could not be opened. Trying fallbacks");
                        // Suspending first keeps the scripting object's callbacks from reaching
                        // the caller while fallbacks are probed. TryApplyResult resumes them when
                        // a fallback works; if none works they stay suspended while the login is
                        // failed.
                        _suspendableBrowserCallback.Suspend();
                        StateChanged(WebLoginState.InitializingBrowser);

                        // Completes once every fallback check has finished; true means at least
                        // one check succeeded, and the first of those has already navigated the
                        // browser.
                        var urisSuccess = await TryFallbacks(browser, GetWebLoginConfig().AlternativeLogins);

                        if (!urisSuccess)
                        {
                            Log.WarnFormat("Fallbacks for web login page were unsuccessful");
                            SetError(err, browser, e.url);
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.ErrorFormat("Exception during processing of browser navigate error", exception);
                        SetError(err, browser, e.url);
                    }
                }
            }
            else
            {
                Log.WarnFormat("Frame page error");
                SetError(err, browser, e.url);
            }
        }

        /// <summary>
        /// All fallback URIs are checked concurrently and share one cancellation source, which the
        /// first success cancels. For example, with three URIs where the second answers first, that
        /// check cancels the other two and navigates; Any still sees its success, so the result is
        /// true.
        /// </summary>
        private async Task<bool> TryFallbacks(IComWebBrowser browser, IEnumerable<Uri> fallbackUris)
        {
            var checkCancellation = new CancellationTokenSource();

            var t = (await TaskHelper.WhenAll(fallbackUris.Select(uri => TaskHelper.ScheduleOnThreadPool(
                        () => TryUriSafe(browser, uri, checkCancellation))).ToArray()))
                .Any(x => x.Success);
            return t;
        }

        /// <summary>
        /// Never throws: cancellation and any other exception become a ConnectionResult of type
        /// Exception, so one bad URI cannot fault the combined wait.
        /// </summary>
        private async Task<ConnectionResult> TryUriSafe(IComWebBrowser browser, Uri uri, CancellationTokenSource checkCancellation)
        {
            try
            {
                const CheckConnectivityMethod checkConnectivityMethod = CheckConnectivityMethod.Get;

                var result = await _checkConnectivityService.CheckAccessibilitySafe(uri.ToString(), null, checkConnectivityMethod, checkCancellation.Token);

                if (result.Success)
                {
                    // Cancels the sibling checks before applying the result, so they stop once a
                    // working URI is known.
                    checkCancellation.Cancel();
                    TryApplyResult(browser, uri);
                }

                return result;
            }
            catch (OperationCanceledException)
            {
                return new ConnectionResult
                {
                    Result = ConnectionResultType.Exception
                };
            }
            catch (Exception e)
            {
                Log.Warn("Unexpected exception on checking accessibility", e);
                return new ConnectionResult
                {
                    Result = ConnectionResultType.Exception
                };
            }
        }

        private void TryApplyResult(IComWebBrowser browser, Uri workingFallbackUri)
        {
            // Exchange makes this a one-time switch per login attempt. Several checks may succeed
            // at about the same time, but only the caller that sees 0 resumes the callback and
            // navigates.
            var previous = Interlocked.Exchange(ref _fallbackUsedMarker, 1);

            if (previous == 0)
            {
                var workingFallback = workingFallbackUri.ToString();
                Log.InfoFormat("Connection to {0} was successful. Using this url as fallback", workingFallback);
                _suspendableBrowserCallback.Resume();

                browser.Navigate(workingFallback);
            }
        }

        /// <summary>
        /// Picks an error type only for AzureMFA. Bad request maps to InvalidCredentials, and not
        /// found or server error map to LoginUrlUnavailable. Any other code, and every code for
        /// other login types, stays Other. The message names the status, its numeric value and the
        /// failed URL.
        /// </summary>
        private void SetError(WinInetErrors statusCode, IComWebBrowser browser, string failedUrl)
        {
            LoginErrorType errorType = LoginErrorType.Other;

            if (_loginType == LoginType.AzureMFA)
            {
                switch (statusCode)
                {
                    case WinInetErrors.HTTP_STATUS_BAD_REQUEST:
                        errorType = LoginErrorType.InvalidCredentials;
                        break;
                    case WinInetErrors.HTTP_STATUS_NOT_FOUND:
                    case WinInetErrors.HTTP_STATUS_SERVER_ERROR:
                        errorType = LoginErrorType.LoginUrlUnavailable;
                        break;
                }
            }

            var sb = new StringBuilder(string.Format("Web login error: {0} ({1}).", statusCode, (int)statusCode));
            sb.Append(Environment.NewLine).Append(Environment.NewLine);
            sb.Append("Failed url: " + failedUrl);

            // TrySetException does nothing if the task is already completed, e.g. when a cookie
            // exchange finished first.
            _taskCompletionSource.TrySetException(new LoginException(sb.ToString(), errorType));

            // Each error ends by disposing the browser, even when the task had already been
            // completed.
            browser.Dispose();
        }

        /// <summary>
        /// Also async void, so the whole body, including the awaited cookie exchange, is wrapped in
        /// a catch that only logs.
        /// </summary>
        private async void BrowserOnNavigated(object sender, NavigateComplete2EventArgs navigateComplete2EventArgs)
        {
            try
            {
                var url = navigateComplete2EventArgs.url;
                var topLevel = navigateComplete2EventArgs.istoplevel;

                Log.DebugFormat("Web Login: {0}", url);
                Log.DebugFormat("Is Top Level: {0}", topLevel);

                // Blank pages and frame loads are skipped; only finished main-frame pages get the
                // script and a cookie check.
                if (url == AboutBlank) { return; }
                if (!topLevel) { return; }

                var browser = (IComWebBrowser)sender;

                // The script is injected again after every main-frame navigation, because each new
                // page starts without it; its content depends on the login type.
                browser.ExecuteJavaScript("weblogin", JsInjectionScriptsProvider.GetWebLoginJsInjection(_loginType));

                await TryAuthenticate(browser);
            }
            catch (Exception e)
            {
                Log.Error("Error on handling OnNavigated message in IE login form", e);
            }
        }

        /// <summary>
        /// Popups from the login page open in a new WPF window with its own browser host. Handing
        /// that host's browser object back through the event args makes the popup load there.
        /// </summary>
        private void BrowserOnNewWindow3(object sender, NewWindow3EventArgs newWindow3EventArgs)
        {
            var url = newWindow3EventArgs.url;
            Log.InfoFormat("OnNewWindow: url='{0}', context='{1}'", url, newWindow3EventArgs.urlcontext);

            try
            {
                var browserControl = new IEBrowserHwndHost();

                var window = new System.Windows.Window
                {
                    Content = browserControl,
                    Title = "Autobahn",
                };
                window.Show();

                newWindow3EventArgs.browser = browserControl.BrowserInstance.WebBrowserObject;
                Log.InfoFormat("Popup opened");
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Cannot run popup for IE", e);
            }
        }

        /// <summary>
        /// Runs after each main-frame load. It returns early while an exchange is in progress or
        /// while no CTSESSION cookie exists yet, so later loads retry until the cookie appears.
        /// Once an exchange has started, _authenticating stays 1 until the next PerformWebLogin, so
        /// no later load starts another.
        /// </summary>
        private async Task TryAuthenticate(IComWebBrowser browser)
        {
            // This check is cheap but unsynchronized. The Interlocked.Exchange below is what
            // guarantees a single exchange when two loads race past this point.
            if (_authenticating == 1)
            {
                return;
            }

            var ctSessionToken = GetCtToken();

            if (ctSessionToken == null)
            {
                return;
            }

            // multithreaded code! slowly sweating!
            if (Interlocked.Exchange(ref _authenticating, 1) == 1)
            {
                return;
            }

            Log.Debug("CtSession cookie grabbed from WebLogin");

            try
            {
                StateChanged(WebLoginState.AuthenticatingWithCtSession);
                // The cookie value is exchanged for a session using the stored login type and
                // scope; either the result or the exception completes the task.
                var result = await _authenticationServiceClient.PerformCtSessionAuthentication(ctSessionToken, _loginType, _loginScope);

                _taskCompletionSource.SetResult(result);
            }
            catch (Exception ex)
            {
                _taskCompletionSource.SetException(ex);
            }
            finally
            {
                // Whatever the outcome, the navigate-complete handler is removed so later loads of
                // this browser stop triggering checks, and ResetCtCookie runs.
                browser.NavigateComplete2 -= BrowserOnNavigated;
                ResetCtCookie();
            }
        }

        /// <summary>
        /// Null when no login server holds a CTSESSION cookie; TryAuthenticate then waits for a
        /// later navigation.
        /// </summary>
        private string GetCtToken()
        {
            Cookie cookie = GetCtCookie();
            return cookie?.Value;
        }

        /// <summary>
        /// Returns the first CTSESSION cookie found over the login servers, or null; for AzureMFA
        /// the web SSO server is checked before the others.
        /// </summary>
        private Cookie GetCtCookie()
        {
            var config = _toolbarContext.Location.WebLoginConfig;

            IEnumerable<Uri> servers = config.GetAllLoginServers();
            if (_loginType == LoginType.AzureMFA)
            {
                servers = new Uri[] { config.WebSsoUri }.Concat(servers);
            }

            foreach (var uri in servers)
            {
                var container = WinApis.GetUriCookieContainer(uri);
                var cookies = container.GetCookies(uri);
                var session = cookies["CTSESSION"];

                if (session != null)
                {
                    return session;
                }
            }

            return null;
        }

        /// <summary>
        /// Called when the login's cancellation token is cancelled and after every cookie exchange.
        /// </summary>
        private void ResetCtCookie()
        {
            Log.InfoFormat("Reset CTSESSION cookie");
            WinApis.InternetResetSession();
        }

        private IWebLoginConfig GetWebLoginConfig()
        {
            return _toolbarContext.Location.WebLoginConfig;
        }
    }
}
