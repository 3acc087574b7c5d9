/*
 * Drives the response to an expired session. ExpireSession locks the main window and the running
 * workspace windows, invalidates the session while the list of expiring applications is memorized,
 * starts a transparent re-authentication in the background and shows the session-expired dialog.
 * The dialog is cancelled when the background relogin state reports Completed or a cut-off occurs.
 * Otherwise the user either closes the toolbar or goes through Relogin, which shows a topmost
 * splash screen and loops in Reauthenticate until authentication succeeds or shutdown is
 * confirmed. A cut-off flag set from IToolbarCutOffService blocks later expiries, and the relogin
 * splash screen is exposed to callers while Relogin runs.
 */
using Common.Logging;
using BrariVan.Magneto.Automation.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;
using ShutdownReason = BrariVan.Toolbar.Foundation.UserSettings.ShutdownReason;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Screens.SessionExpired;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Model;


namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    [ManualRegistration]
    sealed class SessionExpiryService : ISessionExpiryService, IDisposable
    {
        /// <summary>
        /// Outcome of the Reauthenticate loop; ShutdownRequested makes Relogin shut the toolbar
        /// down after the splash screen has been disposed.
        /// </summary>
        enum ReauthenticationResult
        {
            Authenticated,
            ShutdownRequested
        }

        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly Func<ISplashScreenService> _splashScreenServiceFactory;
        private readonly Func<IToolbarAuthenticationService> _authenticationStepFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly ISessionExpiryState _sessionExpiryState;
        private readonly IUserMessageService _userMessageService;
        private readonly IShutdownService _shutdownService;
        private readonly IAuthenticationServiceClient _authenticationServiceClient;
        private readonly IMISPublicServiceClient _misPublicServiceClient;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;
        private readonly IMainWindowService _mainWindowService;
        private readonly ISessionExpiredDialogFactory _sessionExpiredDialogFactory;
        private readonly IToolbarCutOffService _toolbarCutOffService;
        private readonly IWorkspaceManager _workspaceManager;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IToolbarLiteManager _toolbarLiteManager;

        private static readonly ILog Log = LogManager.GetLogger<SessionExpiryService>();

        /// <summary>
        /// Set only by OnCutOff and never cleared in this class, so once a cut-off has been seen
        /// every later ExpireSession call returns before locking the UI.
        /// </summary>
        bool _isCutOffHappened;
        /// <summary>
        /// Both events start with an empty handler, so ExpireSession can raise them directly
        /// without a null check.
        /// </summary>
        public event Action SessionExpired = () => { };
        /// <summary>
        /// Raised from ExpireSession's finally, so it fires on every exit after the UI was locked:
        /// cancellation, closing the toolbar and failures included, not only after a successful
        /// login.
        /// </summary>
        public event Action SessionReauthenticated = () => { };
        /// <summary>
        /// Set while Relogin runs and replaced by Reauthenticate when the splash screen is shown
        /// again after a declined shutdown; null outside Relogin, which is what
        /// GetActiveReloginSplashScreen returns then.
        /// </summary>
        private Foundation.UI.Dialogs.SplashScreen.ISplashScreenWindowViewModel _activeSplashScreenWindowViewModel;

        public SessionExpiryService(
            IToolbarContextWriter toolbarContextWriter,
            Func<ISplashScreenService> splashScreenServiceFactory,
            Func<IToolbarAuthenticationService> authenticationStepFactory,
            IToolbarContext toolbarContext,
            Func<IUserMessageService> userMessageServiceFactory,
            Func<IShutdownService> shutdownServiceFactory,
            Func<IAuthenticationServiceClient> authenticationServiceClientFactory,
            Func<IMISPublicServiceClient> misPublicServiceClientFactory,
            ISessionExpiryState sessionExpiryState,
            ISplashScreenProgressViewModelFactory progressViewModelFactory,
            IMainWindowService mainWindowService,
            ISessionExpiredDialogFactory sessionExpiredDialogFactory,
            IToolbarCutOffService toolbarCutOffService,
            IWorkspaceManager workspaceManager,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IToolbarLiteManager toolbarLiteManager)
        {
            _toolbarContextWriter = toolbarContextWriter;
            _splashScreenServiceFactory = splashScreenServiceFactory;
            _authenticationStepFactory = authenticationStepFactory;
            _toolbarContext = toolbarContext;
            _sessionExpiryState = sessionExpiryState;
            // The services obtained through factories are resolved once here, while the
            // splash-screen and authentication-step factories are kept and invoked on every use,
            // giving a fresh instance each time.
            _userMessageService = userMessageServiceFactory();
            _shutdownService = shutdownServiceFactory();
            _authenticationServiceClient = authenticationServiceClientFactory();
            _misPublicServiceClient = misPublicServiceClientFactory();
            _progressViewModelFactory = progressViewModelFactory;
            _mainWindowService = mainWindowService;
            _sessionExpiredDialogFactory = sessionExpiredDialogFactory;
            _toolbarCutOffService = toolbarCutOffService;
            _workspaceManager = workspaceManager;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _toolbarLiteManager = toolbarLiteManager;

            // Removed again in Dispose; this handler only sets the cut-off flag.
            _toolbarCutOffService.CutOffHappened += OnCutOff;
        }

        public async Task ExpireSession()
        {
            var session = _toolbarContext.Session;
            // With no session there is nothing to expire, so the method returns before the UI is
            // locked or any event is raised.
            if (session == null)
            {
                Log.Error("ExpireSession called when there is no active session");
                return;
            }

            Log.Info("Triggering Re-login...");
            // Checked before the UI is locked so a cut-off session gets no dialog; a cut-off that
            // arrives later cancels the open dialog through CreateDialogCancellationSubscription
            // instead.
            if (_isCutOffHappened)
            {
                Log.Info("ShowSessionExpiredDialog cancelled by CutOff.");
                return;
            }

            using (LogContextExtensions.CreateCorrelationIdContext("Session Expire"))
            {
                // Disables the main window and running windows for the whole flow; the finally
                // below re-enables them on every exit from the try.
                LockUi();

                SessionExpired();

                try
                {
                    var userName = session.UserLogin;

                    Log.Debug("Check Is shutdown required");
                    Task tryReauthenticateTransparentlyTask;
                    SessionExpiryDialogResult dialogResult;
                    // The memorization scope spans invalidation and the dialog, so ExpiredApps
                    // reports the snapshot taken before InvalidateSession ran rather than the
                    // repository's current state; the scope ends before Relogin starts.
                    using (_sessionExpiryState.MemorizeExpiringApplications())
                    {
                        await InvalidateSession();

                        // Not awaited here, so transparent authentication runs alongside the
                        // dialog; Relogin awaits it later. When transparent authentication is
                        // disabled the task is already complete.
                        tryReauthenticateTransparentlyTask = TryReauthenticateTransparentlyInBackground(userName);


                        Log.Debug("Prompting user for relogin");
                        // Cancelled by a Completed background relogin state or by a cut-off; the
                        // subscription is disposed as soon as the dialog returns, so later signals
                        // no longer reach this source.
                        var dialogCTS = new CancellationTokenSource();

                        using (CreateDialogCancellationSubscription(dialogCTS))
                        {
                            _toolbarLiteManager.ExpireSession();
                            dialogResult = await _sessionExpiredDialogFactory.ShowSessionExpiredDialog(dialogCTS.Token);
                        }

                        // A cancelled dialog ends the flow here with neither shutdown nor relogin;
                        // the finally still unlocks the UI and raises SessionReauthenticated.
                        if (dialogCTS.IsCancellationRequested)
                        {
                            Log.Info("Cancellation of dialog was requested.");
                            return;
                        }
                    }

                    // Any result other than CloseToolbar is treated as a request to log in again.
                    if (dialogResult == SessionExpiryDialogResult.CloseToolbar)
                    {
                        Log.Debug("User chose to close Toolbar");
                        await Shutdown(ShutdownReason.ShutdownOnUserChooseCloseOnSessionExpiration);
                        return;
                    }

                    Log.Info("User confirmed re-login. Re-authenticating...");

                    await Relogin(tryReauthenticateTransparentlyTask, userName);
                }
                finally
                {
                    UnlockUi();
                    SessionReauthenticated();
                }
            }
        }

        /// <summary>
        /// Both steps share one try, so if disabling the main window throws, the running windows
        /// are left unchanged; the error is only logged and the expiry flow continues.
        /// </summary>
        private void LockUi()
        {
            try
            {
                _mainWindowService.IsMainWindowEnabled = false;
                _workspaceManager.SetRunningWindowsEnabledState(false);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to LockUi", ex);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed because this runs in ExpireSession's finally, where a
        /// throw would replace the flow's outcome and skip raising SessionReauthenticated.
        /// </summary>
        private void UnlockUi()
        {
            try
            {
                _mainWindowService.IsMainWindowEnabled = true;
                _workspaceManager.SetRunningWindowsEnabledState(true);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to UnlockUi", ex);
            }
        }

        /// <summary>
        /// Returns null unless Relogin is in progress.
        /// </summary>
        public Foundation.UI.Dialogs.SplashScreen.ISplashScreenWindowViewModel GetActiveReloginSplashScreen()
        {
            return _activeSplashScreenWindowViewModel;
        }

        private async Task Relogin(Task tryReauthenticateTransparentlyTask, string userName)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("Relogin"))
            {
                // Stays false if authentication throws, so the shutdown below runs only for an
                // explicit ShutdownRequested result.
                var isRestartAllApplications = false;

                // Stored in the field before Reauthenticate runs because the authentication step
                // receives it as the window to work in.
                _activeSplashScreenWindowViewModel = _splashScreenServiceFactory().ShowSplashScreen(
                                GetAuthenticationProgress(),
                                new SplashScreenSettings { Topmost = true });

                // A local function, so the same delegate can be removed in the finally. It
                // marshals to the main context and uses ?. because the marshalled call can run
                // after the finally has nulled the field; exceptions are only logged.
                void OnSessionRestartConfirmed() => TaskHelper.IgnoreAwait(
                    TaskHelper.RunInMainContext(() => _activeSplashScreenWindowViewModel?.WindowContext.BringToFrontAndCenterOnActiveScreen(), CancellationToken.None),
                    Log,
                    "Exception while showing login window");

                _sessionExpiryState.SessionRestartConfirmed += OnSessionRestartConfirmed;

                Log.Debug("Re-login splash screen is shown...");

                try
                {
                    // The background task is awaited first, so any session it records through
                    // LoggedInInBackground is written before InvalidateBackgroundSession runs, not
                    // after.
                    await tryReauthenticateTransparentlyTask;

                    Log.Debug("Re-authenticate transparently task finished");

                    await InvalidateBackgroundSession();

                    Log.Debug("Background session invalidated");

                    var result = await Reauthenticate(userName);

                    isRestartAllApplications = result == ReauthenticationResult.ShutdownRequested;
                }
                finally
                {
                    Log.Debug("Splash screen hidden");

                    _sessionExpiryState.SessionRestartConfirmed -= OnSessionRestartConfirmed;
                    // Disposes whichever splash screen is current at this point, which may be one
                    // shown again by Reauthenticate, then clears the field so
                    // GetActiveReloginSplashScreen reports none.
                    _activeSplashScreenWindowViewModel.Dispose();
                    _activeSplashScreenWindowViewModel = null;
                }
                
                // The shutdown happens outside the try/finally, after the splash screen has been
                // disposed and the handler removed.
                if (isRestartAllApplications)
                {
                    await Shutdown(ShutdownReason.ShutdownOnUserCanceledReloginOnSessionExpiration);
                }
            }
        }

        private async Task<ReauthenticationResult> Reauthenticate(string userName)
        {
            var hasReauthenticated = false;
            // No retry limit: the loop ends only when an attempt succeeds or the user confirms
            // closing the toolbar.
            while (!hasReauthenticated)
            {
                var loginCanceled = false;
                var showErrorMessage = false;
                try
                {
                    Log.Debug("Authenticating");
                    await _authenticationStepFactory().PerformReauthentication(_activeSplashScreenWindowViewModel, userName);
                    Log.Debug("Authenticated");
                    hasReauthenticated = true;
                }
                catch (OperationCanceledException)
                {
                    loginCanceled = true;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged, queued as an authentication failure event with
                    // the exception text as context, and reported to the user; the loop then
                    // retries with the same splash screen.
                    Log.Error("An error occurred during relogin's authentication step", ex);
                    _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        action: nameof(Reauthenticate),
                        @object: "ExpiredSession",
                        context: ex.ToString(),
                        subject: null,
                        refId: null));
                    showErrorMessage = true;
                }

                if (loginCanceled)
                {
                    Log.Info("User clicked cancel on re-login screen, prompting user for toolbar shutdown...");
                    var result = await _userMessageService.Show(UserMessageType.ConfirmationOnCloseToolbarInsteadOfRelogin);
                    // Only PrimaryButton means close; any other result reopens the splash screen
                    // and retries authentication.
                    if (result == PopupResult.PrimaryButton)
                    {
                        Log.Info("User confirmed he wants to close toolbar, calling shutdown procedure...");
                        return ReauthenticationResult.ShutdownRequested;
                    }

                    Log.Info("User cancelled closing Toolbar. Showing authentication again...");
                    // The new splash screen goes into the field so the next
                    // PerformReauthentication call and the finally in Relogin both use it.
                    _activeSplashScreenWindowViewModel = _splashScreenServiceFactory().ShowSplashScreen(
                        GetAuthenticationProgress(),
                        new SplashScreenSettings { Topmost = true });
                }

                if (showErrorMessage)
                {
                    await _userMessageService.Show(UserMessageType.ErrorOnRelogin);
                }
            }

            return ReauthenticationResult.Authenticated;
        }


        /// <summary>
        /// Links the dialog's token source to two triggers: a Completed value on ReloginState and a
        /// cut-off event. Only values pushed after subscribing count, because ReloginState replays
        /// only Started to new subscribers, so a Completed state reached earlier does not cancel
        /// the dialog. Disposing the result removes both.
        /// </summary>
        private IDisposable CreateDialogCancellationSubscription(CancellationTokenSource taskCompletionSource)
        {
            var backgroundReloginCompletedSubscription = _sessionExpiryState.ReloginState
                .Where(x => x == BackgroundReloginState.Completed)
                .Subscribe(_ => taskCompletionSource.Cancel());

            void OnCutOff()
            {
                Log.Info("ShowSessionExpiredDialog cancelled by CutOff.");
                taskCompletionSource.Cancel();
            }

            _toolbarCutOffService.CutOffHappened += OnCutOff;

            return Disposable.Create(() =>
            {
                _toolbarCutOffService.CutOffHappened -= OnCutOff;
                backgroundReloginCompletedSubscription.Dispose();
            });
        }

        private Foundation.UI.Dialogs.SplashScreen.ISplashScreenContent GetAuthenticationProgress()
        {
            // A new progress view model is created on each call and is already set to
            // Authenticating before the splash screen displays it.
            var progressViewModel = _progressViewModelFactory.CreateToolbarStartupProgress();
            progressViewModel.ProgressMediator.Report(ProgressStatus.Authenticating);

            return progressViewModel;
        }

        private async Task TryReauthenticateTransparentlyInBackground(string lastUserName)
        {
            // When this is off the method does nothing, and Relogin goes straight on to
            // interactive authentication.
            if (_toolbarContext.Configuration.UseTransparentAuthentication)
            {
                Log.Info("Trying to re-authenticate transparently in background");
                try
                {
                    var session = await _authenticationServiceClient.PerformTransparentAuthenticationAs(lastUserName);
                    Log.Info("Successfully re-authenticated transparently in background");

                    _toolbarContextWriter.LoggedInInBackground(session);

                    Log.Info("Transparent background login successful");
                }
                catch (Exception ex)
                {
                    Log.Warn("An error occurred during Transparent authentication...", ex);
                    TaskHelper.IgnoreAwait(_misPublicServiceClient.RegisterFailedLoginEvent(LoginType.IntegratedWindowsAuthentication, LoginResult.AuthenticationFailure, "unknown"));
                }
            }
        }

        private async Task InvalidateSession()
        {
            Log.Debug("Invalidating session");
            await _toolbarContextWriter.InvalidateSession(cutoff: false);
            Log.Debug("Session invalidated");
        }

        private async Task InvalidateBackgroundSession()
        {
            Log.Debug("Invalidating background session");
            await _toolbarContextWriter.InvalidateBackgroundSession();
        }
        /// <summary>
        /// Both callers use the confirmation variant with the Standard method; the reason tells
        /// closing from the dialog apart from closing after a cancelled relogin.
        /// </summary>
        private async Task Shutdown(ShutdownReason reason)
        {
            Log.Trace("Shutting down...");
            await _shutdownService.ShutdownWithConfirmationAsync(reason, ShutdownMethod.Standard);
        }
        
        private void OnCutOff()
        {
            _isCutOffHappened = true;
        }

        public void Dispose()
        {
            // Removes only the constructor's handler; handlers added by
            // CreateDialogCancellationSubscription are removed by their own disposable.
            _toolbarCutOffService.CutOffHappened -= OnCutOff;
        }
    }
}
