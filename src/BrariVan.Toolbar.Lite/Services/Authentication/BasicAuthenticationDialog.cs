/*
 * Runs the interactive WebSSO re-login on a splash screen, looping until an authenticator produces
 * a session or the user confirms closing the toolbar, in which case null is returned. Cancelling a
 * login asks whether to close; any other failure shows an error and retries. SessionRestartState
 * relays restart confirmations as an event, which here brings the splash forward and dismisses a
 * pending close-confirmation popup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Lite.Services.Authentication;

/// <summary>
/// BasicAuthenticationDialog takes this concrete type to subscribe to its event.
/// </summary>
[ManualRegistration]
internal sealed class SessionRestartState : ISessionRestartConfirmationService
{
    /// <summary>
    /// A no-op handler lets ConfirmSessionRestart raise the event even with no subscribers.
    /// </summary>
    public event Action SessionRestartConfirmed = () => { };

    public void ConfirmSessionRestart()
    {
        SessionRestartConfirmed();
    }
}
internal class BasicAuthenticationDialog : IBasicAuthenticationDialog
{
    private readonly SessionRestartState _sessionRestartState;

    private static readonly ILog Log = LogManager.GetLogger<BasicAuthenticationDialog>();

    private readonly IAuthenticatorFactory _authenticatorFactory;
    private readonly IUserMessageService _userMessageService;
    private readonly ISplashScreenService _splashScreenService;
    private readonly ILoginWorkflowFactory _loginWorkflowFactory;

    public BasicAuthenticationDialog(IAuthenticatorFactory authenticatorFactory, ISplashScreenService splashScreenService,
        IUserMessageService userMessageService, ILoginWorkflowFactory loginWorkflowFactory,
        SessionRestartState sessionRestartState)
    {
        _authenticatorFactory = authenticatorFactory;
        _splashScreenService = splashScreenService;
        _userMessageService = userMessageService;
        _loginWorkflowFactory = loginWorkflowFactory;
        _sessionRestartState = sessionRestartState;
    }

    public async Task<ISession> Authenticate(ISession lastSession)
    {
        ISession? session = null;
        var splashScreenWindowViewModel = _splashScreenService.ShowSplashScreen();
        // Runs on the main context without being awaited, with failures logged under the given
        // message. The lambda reads the captured variable, so it always targets the current splash
        // screen.
        Action bringToFrontDialog = () => TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(() => splashScreenWindowViewModel?.WindowContext.BringToFrontAndCenterOnActiveScreen()), Log, "Exception on bring to front basic auth dialog");
        // Subscribed for the whole call so a restart confirmation raised elsewhere brings the
        // login dialog forward.
        _sessionRestartState.SessionRestartConfirmed += bringToFrontDialog;
        try
        {
            bool authenticated = false;
            while (!authenticated)
            {
                bool taskCancelled = false;
                bool exceptionHappened = false;
                try
                {
                    Log.Debug("Authenticating...");
                    // Each attempt gets its own workflow, disposed when that attempt ends, whether
                    // it succeeds or throws.
                    using (var splashWorkflow = splashScreenWindowViewModel.StartSplashScreenWorkflow())
                    {
                        var loginSettings = new AuthSettings(LoginScope.MainLogin, RequiredAuthentication.Any,
                            lastSession.UserLogin, true, lastSession.LoginType, false, null, false, false,
                            string.Empty, false
                        );
                        var loginWorkflow = _loginWorkflowFactory.Create(splashWorkflow, LoginMode.Primary, loginSettings);
                        var authenticator = _authenticatorFactory.Create(loginWorkflow, loginSettings);
                        //Bring to front due to closing toolbar causes splashscreen closing and so dialog going behind another windows
                        bringToFrontDialog.Invoke();
                        session = await authenticator.PerformAuthentication();
                    }
                    Log.Debug("Authenticated");
                    authenticated = true;
                }
                catch (OperationCanceledException exception)
                {
                    Log.Info("User clicked cancel on re-login screen, prompting user for toolbar shutdown...");
                    taskCancelled = true;
                }
                catch (Exception exception)
                {
                    Log.Error("An error occurred during relogin's authentication step", exception);
                    exceptionHappened = true;
                }
                if (taskCancelled)
                {
                    // A restart confirmation while the popup is open cancels its token, so the
                    // answer is not the primary button and login is shown again.
                    using (var cancellation = new CancellationTokenSource())
                    {
                        _sessionRestartState.SessionRestartConfirmed += cancellation.Cancel;
                        try
                        {
                            PopupResult? answer =
                                await _userMessageService.Show(UserMessageType.ConfirmationOnCloseToolbarInsteadOfRelogin,
                                    cancellation.Token);
                            if (answer == PopupResult.PrimaryButton)
                            {
                                Log.Info("User confirmed he wants to close toolbar, calling shutdown procedure...");
                                // Leaves the loop with session still null; the finally block still
                                // tidies up.
                                break;
                            }
                        }
                        finally
                        {
                            // Unsubscribed before the token source is disposed.
                            _sessionRestartState.SessionRestartConfirmed -= cancellation.Cancel;
                        }
                    }
                    Log.Info("User cancelled closing Toolbar. Showing authentication again...");
                    _sessionRestartState.SessionRestartConfirmed -= bringToFrontDialog;
                    // A fresh splash screen is shown for the next attempt; the handler is removed
                    // and re-added around the swap.
                    splashScreenWindowViewModel = _splashScreenService.ShowSplashScreen();
                    _sessionRestartState.SessionRestartConfirmed += bringToFrontDialog;
                }
                // After the error message is dismissed, the loop retries.
                if(exceptionHappened)
                    await _userMessageService.Show(UserMessageType.ErrorOnRelogin);
            }
        }
        finally
        {
            Log.Debug("Splash screen hidden");
            // Runs on success, close or exception: it unsubscribes and disposes whichever splash
            // screen is current.
            _sessionRestartState.SessionRestartConfirmed -= bringToFrontDialog;
            splashScreenWindowViewModel.Dispose();
        }

        return session;
    }
}
