/*
 * Checks how long the current single-sign-on session has left and tears the session down and tries
 * to renew it when it drops below a threshold or when the main toolbar sends an ExpireSession
 * message. Job and OnMainToolbarMessage both start ReauthenticateUsingCredentials without awaiting
 * it. A CancellationTokenSource held under a lock marks a renewal in progress, so overlapping
 * triggers are skipped. A renewal disables running windows and invalidates the session on the
 * thread pool. It then either waits for a new SAML from the main toolbar or prompts the user and
 * retries basic login, shutting down on refusal or failure.
 */
namespace BrariVan.Toolbar.Lite.Services.WebSsoRenewalService;

using System;
using System.Threading;
using System.Threading.Tasks;
using Authentication;
using global::Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using IInternalShutdownService = BrariVan.Toolbar.Foundation.IInternalShutdownService;

internal class WebSsoRenewalJob : IJob, IDisposable
{
    private static readonly ILog Log = LogManager.GetLogger<WebSsoRenewalJob>();
    /// <summary>
    /// Renewal starts once remaining session time falls below this margin unless a command-line
    /// override replaces it. With 20 minutes here and checks every 15 minutes, a check lands while
    /// 5 to 20 minutes remain.
    /// </summary>
    private static readonly TimeSpan DefaultSamlExpirationShift = TimeSpan.FromMinutes(20);
    /// <summary>
    /// Job period used when no override is given; see GetFrequency.
    /// </summary>
    private static readonly TimeSpan DefaultFrequency = TimeSpan.FromMinutes(15);

    private readonly IToolbarContext _toolbarContext;
    private readonly Func<IAuthenticationService> _authenticationServiceFactory;
    private readonly IMissionControl _missionControl;
    private readonly ILiteCommandLineArgumentsProvider _commandLineArgumentsProvider;
    private readonly Func<IUserMessageService> _userMessageServiceFactory;
    private readonly Func<IInternalShutdownService> _shutdownServiceFactory;
    private readonly SessionRestartState _sessionRestartState;
    private readonly IWorkspaceManager _workspaceManager;
    private readonly IAppPlaceHolderService _appPlaceHolderService;
    private readonly IMainToolbarClient _mainToolbarClient;
    /// <summary>
    /// Guards _basicAuthenticationCanceller, which is non-null exactly while a renewal is running.
    /// </summary>
    private readonly object _lockObject = new();
    /// <summary>
    /// Serves both as the in-progress marker for ReauthenticateUsingCredentials and as the token
    /// that lets CancelCurrentBasicAuthentication end a pending relogin prompt.
    /// </summary>
    private CancellationTokenSource? _basicAuthenticationCanceller;

    private TimeSpan SamlExpirationShift
    {
        get
        {
            return _commandLineArgumentsProvider.LiteCommandLineArguments.OverrideSamlExpirationShift ?? DefaultSamlExpirationShift;
        }
    }

    public WebSsoRenewalJob(IToolbarContext toolbarContext,
        Func<IAuthenticationService> authenticationServiceFactory,
        IMissionControl missionControl,
        ILiteCommandLineArgumentsProvider commandLineArgumentsProvider,
        Func<IUserMessageService> userMessageServiceFactory,
        Func<IInternalShutdownService> shutdownServiceFactory,
        SessionRestartState sessionRestartState,
        IWorkspaceManager workspaceManager,
        IAppPlaceHolderService appPlaceHolderService,
        IMainToolbarClient mainToolbarClient)
    {
        _toolbarContext = toolbarContext;
        _authenticationServiceFactory = authenticationServiceFactory;
        _missionControl = missionControl;
        _commandLineArgumentsProvider = commandLineArgumentsProvider;
        _userMessageServiceFactory = userMessageServiceFactory;
        _shutdownServiceFactory = shutdownServiceFactory;
        _sessionRestartState = sessionRestartState;
        _workspaceManager = workspaceManager;
        _appPlaceHolderService = appPlaceHolderService;
        _mainToolbarClient = mainToolbarClient;
        // Both subscriptions made here are removed in Dispose.
        _toolbarContext.Authenticated += CancelCurrentBasicAuthentication;
        _mainToolbarClient.OnMessage += OnMainToolbarMessage;
    }

    private void OnMainToolbarMessage(LiteMessage message)
    {
        if (message.MessageType == LiteMessageType.ExpireSession)
        {
            Log.Info("ExpireSession message from main toolbar. Renewing/invalidating session");
            ReauthenticateUsingCredentials().IgnoreAwait();
        }
    }

    /// <summary>
    /// Runs on each successful authentication. It reads the canceller under the lock but cancels
    /// outside it, and an exception from Cancel, such as on a source a finishing renewal has just
    /// disposed, is logged rather than propagated.
    /// </summary>
    private void CancelCurrentBasicAuthentication(ISession session)
    {
        CancellationTokenSource? canceller;
        lock (_lockObject)
        {
            canceller = _basicAuthenticationCanceller;
        }

        try
        {
            if (canceller is not null && !canceller.IsCancellationRequested)
            {
                Log.Info("Cancelling current basic authentication...");
                canceller.Cancel();
            }
        }
        catch (Exception ex)
        {
            Log.Error("Cancellation of current basic authentication failed", ex);
        }
    }

    public Task Job()
    {
        Log.Debug("Checking sso-token expiry status.");

        // Without configuration nothing is checked this round, and the job still reports
        // completion.
        if (_toolbarContext.Configuration is null)
        {
            Log.Error("Location configuration is not present.");
            return TaskHelper.CompletedTask;
        }

        var session = _toolbarContext.Session;
        // A missing session counts as zero remaining time, so renewal is started and then logs and
        // returns because there is no session.
        var samlExpirationShift = session?.RemainingTime ?? TimeSpan.Zero;

        // Example: with no override, 12 minutes left is below 20 and starts renewal, while 25
        // minutes left only writes a trace.
        if (samlExpirationShift < SamlExpirationShift)
        {
            Log.Info($"Sso token valid for '{samlExpirationShift}' < '{SamlExpirationShift}'. Renewing/invalidating session");
            // Not awaited, so Job returns immediately while the renewal continues.
            ReauthenticateUsingCredentials().IgnoreAwait();
        }
        else
        {
            Log.Trace($"Sso token valid for '{samlExpirationShift}' >= '{SamlExpirationShift}'. Doing nothing");
        }

        return TaskHelper.CompletedTask;
    }

    private async Task ReauthenticateUsingCredentials()
    {
        // Checking and creating the source in one locked step lets only one renewal run at a time;
        // a trigger arriving meanwhile is dropped, not queued.
        lock (_lockObject)
        {
            if (_basicAuthenticationCanceller is not null)
            {
                Log.Info("Previous basic authentication is in progress. Skipping this one");
                return;
            }

            _basicAuthenticationCanceller = new CancellationTokenSource();
        }

        // Once locked here, windows are re-enabled only by the finally block, which covers every
        // return and exception below.
        LockUi();

        try
        {
            Log.Info("Reauthenticating using credentials");
            if (_toolbarContext.Session is null)
            {
                Log.Error("ExpireSession called when there is no active session");
                return;
            }

            try
            {
                // Captured before invalidation so the login-type check and ReauthenticateBasic use
                // the session that was current when renewal started.
                var lastSession = _toolbarContext.Session;
                await InvalidateSession();

                // Linked secondary logins take their new SAML from the main toolbar, so no prompt
                // is shown and a placeholder screen covers the wait.
                if (lastSession.LoginType == LoginType.LinkedSecondaryLogin)
                {
                    Log.Info("Linked secondary login session renewal. Wait for new saml from main toolbar.");
                    await _appPlaceHolderService.ShowSessionExpiredScreen();

                    var appPlaceHolderSuccess = await _authenticationServiceFactory().ReauthenticateWithProvidedArguments(
                        _commandLineArgumentsProvider.LiteCommandLineArguments,
                        waitForNewSaml: true);
                    if (appPlaceHolderSuccess)
                    {
                        await _appPlaceHolderService.CloseScreen();
                        return;
                    }
                    else
                    {
                        Log.Debug("ReauthenticateWithProvidedArguments failed, shutdown.");
                        await Shutdown(ShutdownReason.LiteShutdownBecauseErrorOccuredDuringReauthentication);
                    }

                    return;
                }

                // This token is cancelled if another authentication completes meanwhile, which
                // ends the prompt.
                var confirmed = await ConfirmRelogin(_basicAuthenticationCanceller.Token);

                // A cancellation here means a session was authenticated elsewhere, so neither
                // shutdown nor relogin happens.
                if (_basicAuthenticationCanceller.IsCancellationRequested)
                {
                    return;
                }

                if (!confirmed)
                {
                    await Shutdown(ShutdownReason.LiteShutdownWhenUserChooseToCloseToolbarOnReauthentication);
                    return;
                }

                if (!await TryRelogin(lastSession))
                {
                    await Shutdown(ShutdownReason.LiteShutdownWhenUserDidntReloginOnReauthentication);
                    return;
                }

                // Restarts the regular services that InvalidateSession stopped.
                _missionControl.Run();
            }
            catch (Exception ex)
            {
                Log.Error("Cannot reauthenticate. Exiting...", ex);
                // Not awaited, so the finally block clears the in-progress marker and unlocks the
                // windows without waiting for shutdown.
                Shutdown(ShutdownReason.LiteShutdownBecauseErrorOccuredDuringReauthentication).IgnoreAwait();
            }
        }
        finally
        {
            // Disposing and clearing under the lock ends the in-progress state so the next trigger
            // can start a renewal.
            lock (_lockObject)
            {
                _basicAuthenticationCanceller.Dispose();
                _basicAuthenticationCanceller = null;
            }

            UnlockUi();
        }
    }

    private void LockUi()
    {
        _workspaceManager.SetRunningWindowsEnabledState(false);
    }

    private void UnlockUi()
    {
        _workspaceManager.SetRunningWindowsEnabledState(true);
    }

    private string GetMaskedUserId()
    {
        // The name from the first authentication is lower-cased, masked and shown in the relogin
        // prompt.
        return WebssoIdMasker.MaskWebSsoId(_toolbarContext.UserNameAfterFirstAuthentication.ToLower());
    }

    /// <summary>
    /// Returns true if the user presses Log in (the primary button), or if a session restart is confirmed elsewhere while
    /// the prompt is open.
    /// </summary>
    private async Task<bool> ConfirmRelogin(CancellationToken cancellationToken)
    {
        Log.Debug("Prompting user for relogin");
        // The linked source ends the prompt either when the caller's token fires or when a session
        // restart is confirmed, because the restart event is wired straight to Cancel.
        using (var combinedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
        {
            _sessionRestartState.SessionRestartConfirmed += combinedCancellation.Cancel;
            try
            {
                var result = await _userMessageServiceFactory().Show(UserMessageType.ConfirmationOnReLoginForSecondaryAccount, combinedCancellation.Token, GetMaskedUserId());

                // Only the restart event can cancel the linked source while the outer token stays
                // uncancelled, so that case counts as pressing Log in; after an outer cancellation
                // the dialog's own result is kept.
                if (!cancellationToken.IsCancellationRequested && combinedCancellation.IsCancellationRequested)
                {
                    result = PopupResult.PrimaryButton;
                }

                return result == PopupResult.PrimaryButton;
            }
            finally
            {
                // Unsubscribing before the using block disposes the linked source stops a later
                // restart event from calling Cancel on a disposed source.
                _sessionRestartState.SessionRestartConfirmed -= combinedCancellation.Cancel;
            }
        }
    }

    private async Task<bool> TryRelogin(ISession lastSession)
    {
        Log.Debug("User confirmed re-login, starting relogin procedure...");
        // The caller uses this result to choose between restarting services and shutting down.
        return await _authenticationServiceFactory().ReauthenticateBasic(lastSession);
    }

    private async Task Shutdown(ShutdownReason reason)
    {
        Log.TraceFormat("{0}. Shutting down...", reason);
        await _shutdownServiceFactory().ShutdownAsync(reason);
    }

    private Task InvalidateSession()
    {
        Log.Info("Invalidate session");
        // The work runs on the thread pool. Each step logs and ignores its own exceptions, and the
        // outer catch logs anything else.
        return TaskHelper.ScheduleOnThreadPool(InvalidateSessionInner);

        async Task InvalidateSessionInner()
        {
            try
            {
                if (_toolbarContext.Session is not null)
                {
                    Log.Info("Invalidating session and stopping regular services.");
                    await _missionControl.Stop().LogAndIgnoreExceptions(Log, "Exception while stopping regular services");
                    await _authenticationServiceFactory().InvalidateSession().LogAndIgnoreExceptions(Log, "Exception while invalidation session");
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while invalidating session and stopping regular services", e);
            }
        }
    }

    public async Task<TimeSpan> GetFrequency()
    {
        // The SAML expiration override also sets the job period to half its value. For example, a
        // 10-minute override gives a 5-minute period, so the session is checked at least twice
        // within the margin.
        var overrideFrequency = _commandLineArgumentsProvider.LiteCommandLineArguments.OverrideSamlExpirationShift;

        if (overrideFrequency.HasValue)
        {
            return await Task.FromResult(TimeSpan.FromSeconds(overrideFrequency.Value.TotalSeconds / 2));
        }

        return await Task.FromResult(DefaultFrequency);
    }

    public void Dispose()
    {
        _toolbarContext.Authenticated -= CancelCurrentBasicAuthentication;
        _mainToolbarClient.OnMessage -= OnMainToolbarMessage;
    }
}
