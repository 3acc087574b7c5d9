/*
 * Re-establishes the toolbar login in the background after the Windows session is unlocked, but
 * only when transparent authentication is configured. ScheduleReloginOnSessionUnlocked subscribes
 * to unlock events, and each unlock starts ReloginUsingTransparentAuthentication without awaiting
 * it, logging any exception. That method gives up if session-dependent or expired apps exist, if a
 * force restart was signalled, or if the current login is 2FA. Otherwise it reports Started, may
 * reuse an existing SAML session, runs transparent authentication, and writes any new session to
 * the toolbar context. The constructor subscribes to ForceRestartAll so a forced restart cancels a
 * token that both skip checks read.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.SessionExpiry;


namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    [ManualRegistration]
    internal sealed class ReloginOnUnlockService : IReloginOnUnlockService
    {
        private static readonly ILog Log = LogManager.GetLogger<ReloginOnUnlockService>();
        private readonly Func<IAuthenticationServiceClient> _authenticationServiceClientFactory;
        /// <summary>
        /// Assigning Disposable disposes the previous subscription, so repeated scheduling keeps
        /// only one unlock handler alive.
        /// </summary>
        private readonly SerialDisposable _windowSessionUnlockSubscription = new SerialDisposable();
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IWindowsSessionService _windowsSessionService;
        private readonly ISessionExpiryState _sessionExpiryState;
        /// <summary>
        /// Holds the ForceRestartAll subscription created in the constructor.
        /// </summary>
        private readonly IDisposable _anchor;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        /// <summary>
        /// Cancelled at most once by ForceRestartAll and never replaced, so every later unlock
        /// after a forced restart is skipped or has its result discarded.
        /// </summary>
        private readonly CancellationTokenSource _restartAllCancellationToken = new CancellationTokenSource();

        public ReloginOnUnlockService(
            Func<IAuthenticationServiceClient> authenticationServiceClientFactory,
            IToolbarContext toolbarContext,
            IToolbarContextWriter toolbarContextWriter,
            IRunningApplicationRepository runningApplicationRepository,
            Func<IWindowsSessionService> windowsSessionServiceFactory,
            ISessionExpiryState sessionExpiryState,
            IRequiredAuthenticationProvider requiredAuthenticationProvider)
        {
            _authenticationServiceClientFactory = authenticationServiceClientFactory;
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;
            _runningApplicationRepository = runningApplicationRepository;
            // The factory is called once here, so all unlock subscriptions use the same session
            // service instance.
            _windowsSessionService = windowsSessionServiceFactory();
            _sessionExpiryState = sessionExpiryState;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _anchor = _sessionExpiryState.ForceRestartAll.Subscribe(
                _ => _restartAllCancellationToken.Cancel());
        }

        public void ScheduleReloginOnSessionUnlocked(string userName)
        {
            if (_toolbarContext.Configuration.UseTransparentAuthentication)
            {
                // The userName passed to the latest call is captured, so each unlock
                // re-authenticates as that user.
                _windowSessionUnlockSubscription.Disposable =
                    _windowsSessionService.SessionUnlocked.Subscribe(_ =>
                        TaskHelper.IgnoreAwait(
                            ReloginUsingTransparentAuthentication(userName),
                            Log,
                            "Exception during transparent authentication relogin"));
            }
            else
            {
                Log.InfoFormat(
                    "WebSSO relogin on Windows unlock was not scheduled, because transparent authentication disabled");
            }
        }

        private bool HasSessionDependentApps()
        {
                // Running narrow-session apps and apps already marked expired both count; a single
                // entry from either source blocks the background relogin.
                var sessionDependentApps =
                _runningApplicationRepository
                                    .GetNarrowSessionApplications()
                                    .Select(x => x.Launchable)
                                    .Concat(
                                        _sessionExpiryState.ExpiredApps);
                return sessionDependentApps.Any();
        }

        private async Task ReloginUsingTransparentAuthentication(string username)
        {
            if (HasSessionDependentApps())
            {
                Log.InfoFormat(
                    "There are some session dependent apps. Skipping background re-authentication");
                return;
            }

            if (_restartAllCancellationToken.IsCancellationRequested)
            {
                Log.Info(
                    "Force restart has been triggered. Skipping background re-authentication");
                return;
            }

            var session = _toolbarContext.Session;


            // A null session skips the 2FA check and lets the relogin proceed.
            if (session != null && _requiredAuthenticationProvider.Matches(RequiredAuthentication.TwoFA, session.LoginType))
            {
                Log.InfoFormat("Current authentication is 2FA ({0}). Skipping background re-authentication", session.LoginType); return;
            }

            Log.InfoFormat("Starting relogin background");
            _sessionExpiryState.NotifyAboutBackgroundReloginStateChanged(BackgroundReloginState.Started);
            // When the context is SAML-authenticated, this reports Completed and re-applies the
            // existing session at once, yet transparent authentication below still runs.
            var authenticated = TryUseLocalSession();
            ISession newSession = null;
            try
            {
                newSession =
                    await
                        _authenticationServiceClientFactory()
                            .PerformTransparentAuthenticationAs(username);
                // Checked again after the await because a forced restart can arrive during the
                // network call; the new session is then dropped.
                if (_restartAllCancellationToken.IsCancellationRequested)
                {
                    Log.Info(
                        "Force restart has been triggered. Re-authentication will be ignored");
                    newSession = null;
                }
                Log.Info("Successfully re-authenticated transparently in background");
            }
            catch (Exception e)
            {
                Log.Warn("Re-authenticated transparently in background failed", e);
            }
            // Cancelled covers both a failed authentication and a result dropped because of a
            // forced restart.
            var relogState = BackgroundReloginState.Cancelled;
            if (newSession != null)
            {
                _toolbarContextWriter.LoggedIn(newSession);
                relogState = BackgroundReloginState.Completed;
            }
            // If the SAML session was reused, Completed was already reported, so the final state
            // is not reported a second time even though a new session may still be written.
            if (!authenticated)
            {
                _sessionExpiryState.NotifyAboutBackgroundReloginStateChanged(relogState);
            }
        }

        private bool TryUseLocalSession()
        {
            // Example: AuthenticatedWithSaml is true, so the current Session is logged in again
            // and true is returned; otherwise nothing happens and false is returned.
            if (_toolbarContext.AuthenticatedWithSaml)
            {
                Log.Info("Authenticating using background session");
                _sessionExpiryState.NotifyAboutBackgroundReloginStateChanged(BackgroundReloginState.Completed);
                _toolbarContextWriter.LoggedIn(_toolbarContext.Session);
                return true;
            }
            return false;
        }
    }
}
