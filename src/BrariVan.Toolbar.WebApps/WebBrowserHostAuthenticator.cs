/*
 * Authenticates one browser engine against the toolbar's server session. It prefetches a session
 * cookie by resolving an authenticated server URL and passing it to the injected delegate, and it
 * rewrites web app URLs into authenticated ones. A lock-guarded state machine makes concurrent
 * callers share a single prefetch task until a toolbar session change resets it. Session events
 * cancel the in-flight prefetch, and a new session restarts it in the background only if an app
 * authenticated through this instance is still running. Per-app URL rewriting picks a short link,
 * WebSSO or CIDP, depending on engine type, context availability and a feature flag.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.FeatureFlags;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// Provides authentication for web browser host.
    /// Cookies prefetch, apps pre-authentication.
    /// Coordinates all authentication workflows to make sure 
    /// that cookies are prefetched only once per session.
    /// </summary>
    internal class WebBrowserHostAuthenticator : IWebBrowserHostAuthenticator, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostAuthenticator>();

        /// <summary>
        /// Lifecycle of the shared cookie prefetch; every read and write of the state field happens
        /// under _stateLock.
        /// </summary>
        private enum State
        {
            NotAuthenticated,
            Authenticating,
            Authenticated
        }

        private readonly BrowserEngineDescriptor _browserEngineDescriptor;
        /// <summary>
        /// Takes the authentication URL and returns the session cookie, or null when the browser
        /// could not be authenticated; the factory supplies it per engine.
        /// </summary>
        private readonly Func<string, CancellationToken, Task<SecureString>> _authenticationMethod;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebAppAuthenticationServiceClient _webAppAuthenticationServiceClient;
        private readonly IBrowserAuthenticationSettingsProvider _authenticationSettingsProvider;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
        private readonly IAppsCache _appsCache;
        /// <summary>
        /// Keys of apps that reached the authentication steps of AuthenticateWebApp; entries leave
        /// when the app stops, and the set decides whether a new session warrants an immediate
        /// re-prefetch.
        /// </summary>
        private readonly ConcurrentSet<string> _authenticatedAppKeys = new ConcurrentSet<string>();
        private readonly object _stateLock = new object();
        private State _state;
        /// <summary>
        /// Shared by all callers of EnsureAuthenticated while the state is Authenticating or
        /// Authenticated; it is kept after completion so later callers get the cached result
        /// without new work.
        /// </summary>
        private Task<bool> _authenticationTask;
        /// <summary>
        /// Session current when the latest prefetch started, compared in OnToolbarAuthenticated to
        /// detect a session change.
        /// </summary>
        private ISession _currentSession;
        /// <summary>
        /// Linked to the token of the call that started the prefetch; its token also identifies
        /// which prefetch owns the state when it completes.
        /// </summary>
        private CancellationTokenSource _authenticationCancellation;

        public WebBrowserHostAuthenticator(
            BrowserEngineDescriptor browserEngineDescriptor,
            Func<string, CancellationToken, Task<SecureString>> authenticationMethod,
            IToolbarContext toolbarContext,
            IWebAppAuthenticationServiceClient webAppAuthenticationServiceClient,
            IBrowserAuthenticationSettingsProvider authenticationSettingsProvider,
            IRunningApplicationRepository runningApplicationRepository,
            IPersonalFeatureFlagManager personalFeatureFlagManager,
            IAppsCache appsCache)
        {
            _browserEngineDescriptor = browserEngineDescriptor;
            _authenticationMethod = authenticationMethod;
            _toolbarContext = toolbarContext;
            _webAppAuthenticationServiceClient = webAppAuthenticationServiceClient;
            _authenticationSettingsProvider = authenticationSettingsProvider;
            _runningApplicationRepository = runningApplicationRepository;
            _personalFeatureFlagManager = personalFeatureFlagManager;
            _appsCache = appsCache;
            // Subscribing in the constructor lets session events reset the prefetch state from the
            // moment the instance exists; Dispose detaches the two toolbar context handlers.
            _toolbarContext.SessionInvalidated += OnToolbarSessionInvalidated;
            _toolbarContext.Authenticated += OnToolbarAuthenticated;
            _runningApplicationRepository.RunningApplicationStateChanged += OnRunningApplicationStateChanged;
        }

        public void Dispose()
        {
            Log.Debug($"Disposing authenticator for - {_browserEngineDescriptor}");
            _toolbarContext.SessionInvalidated -= OnToolbarSessionInvalidated;
            _toolbarContext.Authenticated -= OnToolbarAuthenticated;
        }


        /// <summary>
        /// Ensure authentication cookies have been set.
        /// Awaits for ongoing authentication if exists or
        /// or starts new one if not yet started.
        /// </summary>
        public async Task<bool> EnsureHasAuthenticationCookies(CancellationToken cancellationToken)
        {
            Log.Info($"Requested to ensure browser is authenticated - {_browserEngineDescriptor}");

            // With cookie authentication the prefetch is shared and cached per session; otherwise
            // a fresh cookie is fetched on every call and only whether it is non-null is reported.
            if (await IsCookieAuthenticationEnabled())
            {
                return await this.EnsureAuthenticated(cancellationToken);
            }

            return (await GetMasterCtSessionCookie(cancellationToken)) != null;
        }

        /// <summary>
        /// Starts a prefetch only from NotAuthenticated; in Authenticating or Authenticated it
        /// returns the existing task, so concurrent callers await the same work. Because the source
        /// is linked to the first caller's token, cancelling that caller cancels the prefetch for
        /// everyone awaiting it.
        /// </summary>
        private Task<bool> EnsureAuthenticated(CancellationToken cancellationToken)
        {
            Log.Info($"Ensure browser is authenticated - {_browserEngineDescriptor}");

            lock (_stateLock)
            {
                if (_state == State.NotAuthenticated)
                {
                    _state = State.Authenticating;
                    _authenticationCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    // The task's final state update takes the same lock; Monitor is reentrant, so
                    // a prefetch that completes synchronously here does not deadlock, and it sees
                    // the source already stored above.
                    _authenticationTask = GetAuthenticationTask(_authenticationCancellation.Token);
                    _currentSession = _toolbarContext.Session;
                }
                return _authenticationTask;
            }
        }

        /// <summary>
        /// Resets to NotAuthenticated so the next EnsureAuthenticated starts over, then cancels the
        /// running prefetch. The source stays in the field, and the state check in
        /// GetAuthenticationTask keeps the stale prefetch from changing the state.
        /// </summary>
        private void OnToolbarSessionInvalidated(ISession session, RegisterAsyncOperation registerAsyncOperation)
        {
            Log.Info($"Toolbar session invalidated, reset browser authentication - {_browserEngineDescriptor}");

            CancellationTokenSource authenticationCancellation;
            lock (_stateLock)
            {
                _state = State.NotAuthenticated;
                authenticationCancellation = _authenticationCancellation;
            }

            // Cancel runs registered callbacks synchronously, so it is called after the lock is
            // released rather than while holding it.
            authenticationCancellation?.Cancel();
        }

        /// <summary>
        /// Acts only when the new session differs from the one the prefetch started for and a
        /// prefetch has run or is running. Example: state is Authenticated for session A and the
        /// event brings session B, so the state resets and the old prefetch is cancelled. A new
        /// prefetch starts only if some running app key is also in _authenticatedAppKeys.
        /// </summary>
        private void OnToolbarAuthenticated(ISession session)
        {
            Log.Info($"Toolbar authenticated, handling for browser - {_browserEngineDescriptor}");

            var needReAuthentication = false;
            CancellationTokenSource authenticationCancellation = null;
            lock (_stateLock)
            {
                if (session != _currentSession &&
                    _state != State.NotAuthenticated)
                {
                    needReAuthentication = true;
                    _state = State.NotAuthenticated;
                    authenticationCancellation = _authenticationCancellation;
                }
            }

            if (needReAuthentication)
            {
                Log.Info($"Reset previous browser authentication - {_browserEngineDescriptor}");

                authenticationCancellation?.Cancel();

                // With no overlap, nothing is scheduled and the next caller of EnsureAuthenticated
                // starts the prefetch instead.
                var haveAuthenticatedApplicationsRunning = _runningApplicationRepository.GetRunningApplications()
                    .Select(x => x.ApplicationKey).Intersect(_authenticatedAppKeys)
                    .Any();

                if (haveAuthenticatedApplicationsRunning)
                {
                    // Runs on the thread pool with no token, so the event handler is not blocked
                    // and the new prefetch is tied to no caller's cancellation; its result is not
                    // observed here.
                    TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => EnsureAuthenticated(CancellationToken.None)));
                }
            }
            Log.Info($"Toolbar authenticated, handled for browser - {_browserEngineDescriptor}");
        }

        /// <summary>
        /// Stopped apps no longer count toward the re-prefetch decision in OnToolbarAuthenticated.
        /// </summary>
        private void OnRunningApplicationStateChanged(IApplicationRunningState applicationRunningState, ApplicationStateChangedArgs applicationStateChangedArgs)
        {
            if (applicationStateChangedArgs.NewState == ApplicationState.Stopped)
            {
                _authenticatedAppKeys.Remove(applicationRunningState.ApplicationKey);
            }
        }

        /// <summary>
        /// Wraps Authenticate so it never throws: cancellation and any other exception become
        /// false. A TaskCanceledException is logged as info when this prefetch's own token was
        /// cancelled, and as an error otherwise.
        /// </summary>
        private async Task<bool> GetAuthenticationTask(CancellationToken cancellationToken)
        {
            bool authenticated;
            try
            {
                authenticated = await Authenticate(cancellationToken);
            }
            catch (TaskCanceledException ex)
            {
                var message = $"Authentication canceled for browser {_browserEngineDescriptor}";
                if (cancellationToken.IsCancellationRequested)
                {
                    Log.Info(message);
                }
                else
                {
                    Log.Error(message, ex);
                }
                authenticated = false;
            }
            catch (Exception ex)
            {
                Log.Error($"Authentication failed for browser {_browserEngineDescriptor}", ex);
                authenticated = false;
            }

            lock (_stateLock)
            {
                // Only the current prefetch may update the state; an older one finishing after a
                // session reset leaves the state and the newer cancellation source untouched.
                if (_state == State.Authenticating &&
                    _authenticationCancellation != null &&
                    _authenticationCancellation.Token == cancellationToken)
                {
                    // Failure returns to NotAuthenticated so the next caller retries; clearing the
                    // source ends this prefetch's ownership of the state.
                    _state = authenticated ? State.Authenticated : State.NotAuthenticated;
                    _authenticationCancellation = null;
                }
            }

            return authenticated;
        }

        /// <summary>
        /// Only the Chromium engine supports cookie authentication; for it the settings provider
        /// decides, and for all other engines it is always false.
        /// </summary>
        private async Task<bool> IsCookieAuthenticationEnabled() {
            var isCookieAuthenticationEnabled = _browserEngineDescriptor.Type == BrowserEngineType.Chromium;
            if (isCookieAuthenticationEnabled)
            {
                return await _authenticationSettingsProvider.IsCookieAuthenticationEnabled(_browserEngineDescriptor);
            }
            return isCookieAuthenticationEnabled;
        }

        /// <summary>
        /// Checks prerequisites in order, each failing one returning false with a log: cookie
        /// authentication enabled, a current toolbar session, SAML authentication, then a non-null
        /// cookie from the delegate.
        /// </summary>
        private async Task<bool> Authenticate(CancellationToken cancellationToken)
        {
            if (! await IsCookieAuthenticationEnabled())
            {
                Log.Info($"Browser authentication disabled, not authenticating browser {_browserEngineDescriptor}");
                return false;
            }

            var session = _toolbarContext.Session;
            if (session == null)
            {
                Log.Warn($"Toolbar is not authenticated. We cannot authenticate browser {_browserEngineDescriptor}");
                return false;
            }

            if (!_toolbarContext.AuthenticatedWithSaml)
            {
                Log.Info($"WebSSO-less mode. We cannot authenticate browser {_browserEngineDescriptor}");
                return false;
            }

            if ((await GetMasterCtSessionCookie(cancellationToken)) == null)
            {
                Log.Warn($"Authentication failed for browser {_browserEngineDescriptor}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the server's authentication URL and hands it to the engine-specific delegate; a
        /// null cookie is logged as a warning and returned unchanged, so callers treat null as
        /// failure.
        /// </summary>
        private async Task<SecureString> GetMasterCtSessionCookie(CancellationToken cancellationToken)
        {
            var authenticationUrl = await GetAuthenticationUrl(cancellationToken);
            var masterSessionCookie = await _authenticationMethod(authenticationUrl, cancellationToken);

            if (masterSessionCookie != null)
            {
                Log.Info($"WebSSO cookies successfully prefetched for browser {_browserEngineDescriptor}");
            }
            else
            {
                Log.Warn($"Cannot authenticate browser {_browserEngineDescriptor}");
            }
            return masterSessionCookie;
        }

        private async Task<string> GetAuthenticationUrl(CancellationToken cancellationToken)
        {
            // Relative resolution against ToolbarServerUri: a base path ending in a slash keeps
            // its last segment, while one without a trailing slash has that segment replaced.
            var originalUri = new Uri(_toolbarContext.Location.ToolbarServerUri, "appmarket/auth_res");

            // No app session timeout is passed, and useCidp false selects the WebSSO route on the
            // service.
            return await _webAppAuthenticationServiceClient.GetAuthenticatedUriAsync(originalUri.ToString(), "APP0", appSessionTimeout: null, useCidp: false, cancellationToken: cancellationToken);
        }

        
        /// <summary>
        /// Returns the URL the browser should open for an app, unchanged when no authentication
        /// applies. An app that skips authentication still gets it when the cached app is a web app
        /// using the brand bar. IE and WebView2 use one short authenticated link only when both
        /// WebSSO and CIDP are available; otherwise they fall through to the general path. There
        /// WebSSO and then CIDP each rewrite the URL in turn, so CIDP receives the WebSSO result.
        /// </summary>
        public async Task<string> AuthenticateWebApp(WebBrowserProperties properties, CancellationToken cancellationToken)
        {
            var originalUrl = properties.Url;
            var appKey = properties.AppKey;

            if (!properties.NeedAuthentication)
            {
                var app = _appsCache.GetApp(appKey);
                if (app is IWebApp webApp && webApp.UsesBrandbar)
                {
                    Log.Info($"App {appKey} is not configured to warmup WebSSO/CIDP, but it uses BrandBar - therefore browser authentication will be performed.");
                }
                else
                {
                    Log.Info($"Skip authentication of {appKey} because not needed for the app");
                    return originalUrl;
                }
            }

            // Recorded before any service call, so the app counts toward re-prefetch decisions
            // even if a later rewrite fails.
            _authenticatedAppKeys.Add(appKey);

            // Read once, so every availability check in this call sees the same values.
            var isWebSsoAvailable = _toolbarContext.IsWebSsoAvailable;
            var isCidpAvailable = _toolbarContext.IsCidpAvailable;

            if (_browserEngineDescriptor.Type == BrowserEngineType.InternetExplorer || _browserEngineDescriptor.Type == BrowserEngineType.WebView2)
            {
                if (isWebSsoAvailable && isCidpAvailable)
                {
                    originalUrl = await AuthenticateWithShortGbsu(properties.AppKey, originalUrl, properties.SessionTimeout, cancellationToken);
                    return originalUrl;
                }

                Log.Warn($"Since WebSSO is {(isWebSsoAvailable ? "available" : "not available")} and CIDP is {(isCidpAvailable ? "available" : "not available")}, skipping authentication for {appKey}");
            }

            // The flag read defaults to false; when it is true, WebSSO is skipped even if
            // available.
            if (!await _personalFeatureFlagManager.GetFlagValueAsync("toolbar.websso_decom", false) && isWebSsoAvailable)
            {
                originalUrl = await AuthenticateWebAppViaWebSSO(properties.AppKey, originalUrl, properties.SessionTimeout, cancellationToken);
            }
            else
            {
                Log.Info("WebSSO is not available, skipping WebSSO authentication");
            }

            if (isCidpAvailable)
            {
                originalUrl = await AuthenticateWebAppViaCidp(properties.AppKey, originalUrl, properties.SessionTimeout, cancellationToken);
            }
            else
            {
                Log.Info("CIDP is not available, skipping CIDP authentication");
            }

            return originalUrl;
        }

        /// <summary>
        /// When cookie prefetch is enabled and succeeds, the browser already holds the session
        /// cookie, so the URL is returned unchanged. A failed prefetch, or an exception from it,
        /// falls back to a server-side authenticated URL. The awaited prefetch may be one started
        /// by another caller.
        /// </summary>
        public async Task<string> AuthenticateWebAppViaWebSSO(string appKey, string originalUrl, TimeSpan? sessionTimeout, CancellationToken cancellationToken)
        {
            if (await IsCookieAuthenticationEnabled())
            {
                try
                {
                    if (await this.EnsureAuthenticated(cancellationToken))
                    {
                        Log.Info($"Skip authentication of {appKey} because browser host is already authenticated");
                        return originalUrl;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"Failed to authenticate {_browserEngineDescriptor}", ex);
                }
            }

            Log.Info($"Authenticating {appKey}, url={originalUrl}");

            return await _webAppAuthenticationServiceClient.GetAuthenticatedUriAsync(originalUrl, appKey, sessionTimeout, false,cancellationToken);
        }

        /// <summary>
        /// Same service call as the WebSSO path but with useCidp true; the URL passed in may
        /// already be a WebSSO-authenticated one.
        /// </summary>
        private async Task<string> AuthenticateWebAppViaCidp(string appKey, string originalUrl, TimeSpan? sessionTimeout, CancellationToken cancellationToken)
        {
            await IsCookieAuthenticationEnabled();
            Log.Info($"Authenticating {appKey}, url={originalUrl}");
            return await _webAppAuthenticationServiceClient.GetAuthenticatedUriAsync(originalUrl, appKey, sessionTimeout, true, cancellationToken);
        }

        /// <summary>
        /// Used only for IE and WebView2 when both WebSSO and CIDP are available; one service call
        /// replaces the two-step WebSSO and CIDP rewrite.
        /// </summary>
        private async Task<string> AuthenticateWithShortGbsu(string appKey, string originalUrl, TimeSpan? sessionTimeout, CancellationToken cancellationToken)
        {
            Log.Info($"Authenticating {appKey}, url={originalUrl}");
            return await _webAppAuthenticationServiceClient.GetShortAuthenticatedUri(originalUrl, appKey, sessionTimeout, cancellationToken);
        }
    }
}
