/*
 * Runs the native login dialog's authentication workflow: PerformAuthentication shows any
 * carried-over error or message, then LoginWithStandardWorkflow loops over steps chosen by
 * GetAppropriateServerCall from the state's location (credential prompt, SecurID next token or new
 * PIN) until one yields a session. Steps report a move to another step by throwing
 * LoginRedirectException, whose location and SecurID state feed the next pass. Recoverable
 * failures are shown through the controller and yield a null session, so the prompt repeats. One
 * BasicAuthenticationState, shared across passes, carries the credentials, the cancellation token
 * and whether fallback endpoints are in use. User workflow actions cancel that token and are
 * turned into transition exceptions.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal sealed class NativeFormAuthenticator : INativeFormAuthenticator
    {
        private readonly IAuthenticationServiceClient _authenticationServiceClient;
        private readonly IMISPublicServiceClient _misPublicServiceClient;
        private readonly IToolbarContext _toolbarContext;
        private readonly IBasicLoginController _basicLoginController;
        private readonly AuthSettings _authSettings;
        private readonly LoginScope _loginScope;
        private readonly LoginType _loginType;
        /// <summary>
        /// Error from an earlier login attempt, shown once before the first prompt; it takes
        /// precedence over _message when both are set.
        /// </summary>
        private readonly Exception _previousLoginException;
        private readonly String _message;
        /// <summary>
        /// When true, a connectivity or server error from the primary endpoints is shown to the
        /// user instead of being retried on the fallback endpoints.
        /// </summary>
        private readonly Boolean _disableAuthFallback;
        private readonly ICommandLineArguments _commandLineArguments;

        private static readonly ILog Log = LogManager.GetLogger<NativeFormAuthenticator>();

        public NativeFormAuthenticator(IAuthenticationServiceClient authenticationServiceClient,
                                       IMISPublicServiceClient misPublicServiceClient,
                                       IToolbarContext toolbarContext,
                                       IBasicLoginController basicLoginController,
                                       AuthSettings authSettings,
                                       LoginSettings loginSettings,
                                       ICommandLineArguments commandLineArguments)
        {
            _authenticationServiceClient = authenticationServiceClient;
            _misPublicServiceClient = misPublicServiceClient;
            _toolbarContext = toolbarContext;
            _basicLoginController = basicLoginController;
            _authSettings = authSettings;
            _commandLineArguments = commandLineArguments;

            // Scope, login type, previous error, message and fallback switch are read once here
            // rather than on each call.
            _loginScope = _authSettings.LoginScope;
            _loginType = loginSettings.LoginType;
            _previousLoginException = loginSettings.PreviousLoginException;
            _message = loginSettings.Message;
            _disableAuthFallback = _toolbarContext.DisableAuthFallback;
        }

        public async Task<ISession> PerformAuthentication()
        {
            // Cancelled by the first user workflow action; its token travels to the workflow steps
            // inside the state.
            var cancellationTokenSource = new CancellationTokenSource();
            WorkflowAction lastWorkflowAction = null;
            // UI side logic
            using (_basicLoginController.WorkflowActions.Do(action =>
                                                            {
                                                                // Do runs before the subscriber's callback, so
                                                                // lastWorkflowAction is already set when the token
                                                                // is cancelled, and the catch filter below relies on
                                                                // that order.
                                                                lastWorkflowAction = action;
                                                            })
                                        .Subscribe(_ => cancellationTokenSource.Cancel()))
            {
                // If we were cancelled before we attempt login.
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    // Only one notice is shown before the first prompt.
                    if (_previousLoginException != null)
                    {
                        await NotifyUIAboutPreviousLoginError(_previousLoginException);
                    }
                    else if (_message != null)
                    {
                        NotifyUIMessage(_message);
                    }
                }

                // Has to catch exceptions inside using clauses
                ISession session;
                try
                {
                    // Returns a session, or null only when DebugSkipRetry stops the loop after a
                    // failed pass.
                    session = await LoginWithStandardWorkflow(cancellationTokenSource.Token);
                }
                // Error, that require external transition handling
                catch (SecurityQuestionsNotSetException exception)
                {
                    // A password login whose user agrees to set security questions restarts as a
                    // web auto-login with the same user name and password; otherwise the session
                    // carried by the exception counts as a successful login.
                    if (_loginType == LoginType.Password && await ShowSetSecurityQuestionsIfRequired(exception.Session))
                    {
                        throw new ForceWebLoginException(ForceWebLoginCommand.AutoLogin, exception.UserName, exception.Password);
                    }
                    else
                    {
                        session = exception.Session;
                    }
                }
                // Workflow is being finished via other actions, like transition actions 
                catch (Exception) when (lastWorkflowAction != null)
                {
                    // Once any action has been recorded, every exception, including the
                    // cancellation that action caused, is mapped by the last action; actions
                    // without a mapping fall through and rethrow the original exception.
                    switch (lastWorkflowAction.ActionType)
                    {
                        case WorkflowActionType.ChangeLoginType:
                            throw new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice);
                        case WorkflowActionType.OpenSecureId:
                            // OpenSecureId and RegisterSecurityDevice use the last saved login
                            // name, while QRCodeLogin uses the name carried by the action.
                            throw new ForceWebLoginException(ForceWebLoginCommand.AutoLogin, _authSettings.LastLoginName);
                        case WorkflowActionType.RegisterSecurityDevice:
                            throw new ForceWebLoginException(ForceWebLoginCommand.RegisterSecurityDevice, _authSettings.LastLoginName);
                        case WorkflowActionType.QRCodeLogin:
                            throw new ForceWebLoginException(ForceWebLoginCommand.QRCodeLogin, lastWorkflowAction.UserName);
                        case WorkflowActionType.ResetPassword:
                            throw new ChangeLoginTypeException(ChangeLoginTypeReason.WebLoginRequest);
                        case WorkflowActionType.OpenMSA:
                            throw new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice);
                        default:
                            break;
                    }
                    throw;
                }

                if (session != null)
                {
                    await ShowPasswordExpiringWarningIfRequired(session);
                }

                return session;
            }
        }

        /// <summary>
        /// Repeats steps until one returns a session; a redirect to NextToken, for example, makes
        /// the next pass call RequestNextToken. Any exception other than LoginRedirectException
        /// ends the loop and propagates. With DebugSkipRetry set, one pass is made even if it
        /// yields null.
        /// </summary>
        private async Task<ISession> LoginWithStandardWorkflow(CancellationToken cancellationToken)
        {
            var state = new BasicAuthenticationState
            {
                CancellationToken = cancellationToken
            };

            ISession session = null;
            do
            {
                try
                {
                    session = await GetAppropriateServerCall(state);
                }
                catch (LoginRedirectException ex)
                {
                    // Both fields are replaced on each redirect, so a redirect with a null
                    // SecureIdState clears what an earlier step stored.
                    state.Location = ex.Location;
                    state.SecureIdState = ex.SecureIdState;
                }
            } while (session == null && !_basicLoginController.DebugSkipRetry);

            return session;
        }

        /// <summary>
        /// Every step is passed the workflow token through WithWaitCancellation.
        /// </summary>
        private async Task<ISession> GetAppropriateServerCall(BasicAuthenticationState state)
        {
            switch (state.Location)
            {
                // A new state starts at Passcode, the first step: the credentials prompt, as Default.
                case LoginLocation.Passcode:
                case LoginLocation.Default:
                    return await LoginDefaultMode(state).WithWaitCancellation(state.CancellationToken);
                case LoginLocation.NextToken:
                    return await RequestNextToken(state).WithWaitCancellation(state.CancellationToken);
                case LoginLocation.NewPin:
                    return await RequestNewPin(state).WithWaitCancellation(state.CancellationToken);
                default:
                    // Any location other than the handled ones is rejected rather than
                    // looping forever.
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }

        /// <summary>
        /// Asks for a new SecurID PIN and submits it with the stored credentials and SecurID state,
        /// on the fallback endpoint when the state says so. Every outcome other than a session or a
        /// workflow cancellation ends in a redirect to Default, which brings the credential prompt
        /// back.
        /// </summary>
        private async Task<ISession> RequestNewPin(BasicAuthenticationState state)
        {
            var cancelledByUser = false;
            Exception exception;
            try
            {
                _basicLoginController.ClearPassword();
                System.Security.SecureString newPin;
                try
                {
                    newPin = await _basicLoginController.GetNewPinFromUser();
                }
                catch (OperationCanceledException)
                {
                    cancelledByUser = true;
                    Log.Info("User cancelled entering new pin");

                    // This redirect is thrown inside the outer try and passes through its
                    // LoginRedirectException handler, where cancelledByUser suppresses the
                    // saved-PIN message.
                    throw new LoginRedirectException(secureIdState: null, LoginLocation.Default);
                }

                ISession session;
                if (state.UseFallbackAuthentication)
                {
                    session = await _authenticationServiceClient.PerformSecurIdAuthenticationNewPinFallback(state.Credentials, newPin, state.SecureIdState, _loginScope).WithWaitCancellation(state.CancellationToken);
                }
                else
                {
                    session = await _authenticationServiceClient.PerformSecurIdAuthenticationNewPin(state.Credentials, newPin, state.SecureIdState, _loginScope).WithWaitCancellation(state.CancellationToken);
                }

                return session;
            }
            catch (LoginRedirectException ex)
            {
                // A redirect to Default coming from the service call, not from the user, is
                // treated as the PIN being accepted, and the user is told so.
                if (ex.Location == LoginLocation.Default && !cancelledByUser)
                {
                    _basicLoginController.SetMessage("New PIN has been saved. It may take up to 5 minutes to activate.");
                }
                throw;
            }
            catch (OperationCanceledException)
            {
                // Workflow cancellation reaches PerformAuthentication unchanged instead of
                // becoming a redirect.
                throw;
            }
            catch (Exception ex)
            {
                // The error is handled after the finally block, so the controller learns the PIN
                // attempt ended before the error is shown.
                exception = ex;
            }
            finally
            {
                _basicLoginController.GetNewPinAttemptHandled();
            }

            // Only a LoginException reaches the UI; any other error is only logged, and both send
            // the user back to the credential prompt.
            if (exception is LoginException)
            {
                await NotifyUIAboutPreviousLoginError(exception);
            }
            Log.Warn("Exception happened during new pin request", exception);
            throw new LoginRedirectException(null, LoginLocation.Default);
        }

        /// <summary>
        /// Follows RequestNewPin for the next SecurID token, minus the saved-PIN message: user
        /// cancellation and any failure other than workflow cancellation redirect to Default, while
        /// redirects thrown by the service call pass through unchanged.
        /// </summary>
        private async Task<ISession> RequestNextToken(BasicAuthenticationState state)
        {
            try
            {
                _basicLoginController.ClearPassword();
                System.Security.SecureString nextToken;
                try
                {
                    nextToken = await _basicLoginController.GetNextTokenFromUser();
                }
                catch (OperationCanceledException)
                {
                    Log.Info("User cancelled next token");

                    throw new LoginRedirectException(secureIdState: null, LoginLocation.Default);
                }

                ISession session;
                if (state.UseFallbackAuthentication)
                {
                    session = await _authenticationServiceClient.PerformSecurIdAuthenticationNextTokenFallback(state.Credentials, nextToken, state.SecureIdState, _loginScope).WithWaitCancellation(state.CancellationToken);
                }
                else
                {
                    session = await _authenticationServiceClient.PerformSecurIdAuthenticationNextToken(state.Credentials, nextToken, state.SecureIdState, _loginScope).WithWaitCancellation(state.CancellationToken);
                }

                return session;
            }
            catch (LoginRedirectException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex is LoginException)
                {
                    await NotifyUIAboutPreviousLoginError(ex);
                }
                Log.Warn("Exception happened during next token request", ex);
                throw new LoginRedirectException(null, LoginLocation.Default);
            }
        }

        /// <summary>
        /// Prompts for credentials and runs the chosen attempt. Recoverable failures are logged,
        /// reported to analytics and the UI, then become a null return so the loop prompts again;
        /// redirects, cancellation and transition exceptions propagate instead.
        /// </summary>
        private async Task<ISession> LoginDefaultMode(BasicAuthenticationState state)
        {
            ISession session = null;

            // Awaited outside the try, so an error from the prompt itself is not shown as a login
            // error.
            var loginAttemptResult = await _basicLoginController.GetLoginAttemptFromUser();
            // Kept in the state because the NextToken and NewPin steps submit these credentials
            // again.
            state.Credentials = loginAttemptResult.Credential;

            Exception exception = null;
            try
            {
                switch (loginAttemptResult.ResultType)
                {
                    case LoginAttemptResultType.LimitedModeSelected:
                        // Limited mode builds a local session for the user name without calling
                        // the service.
                        session = AuthenticateWithoutWebSso(loginAttemptResult.Credential.UserName);
                        break;
                    case LoginAttemptResultType.CredentialEntered:
                        ISession basicSession;
                        if (state.UseFallbackAuthentication)
                        {
                            basicSession = await AuthenticateBasicFallback(state);
                        }
                        else
                        {
                            basicSession = await AuthenticateBasic(state);
                        }
                        session = basicSession;
                        break;
                    case LoginAttemptResultType.TryAgainSelected:
                        // Without transparent authentication, Try Again leaves the session null
                        // and the loop shows the prompt again.
                        if (_authSettings.UseTransparentAuthentication)
                        {
                            try
                            {
                                _basicLoginController.TryingTransparentAuthentication();
                                var transparentSession = await _authenticationServiceClient.PerformTransparentAuthentication();
                                session = transparentSession;
                                return session;
                            }
                            catch (Exception ex)
                            {
                                Log.WarnFormat("Transparent authentication on Try Again failed", ex);
                                throw;
                            }
                        }
                        break;
                    default:
                        // Thrown inside the try, so an unknown result type is handled by the
                        // generic catch like an ordinary login failure.
                        throw new NotSupportedException(string.Format("Type {0} is not supported", loginAttemptResult.ResultType));
                }
            }
            catch (LoginRedirectException)
            {
                // Unlike the other rethrown types, a redirect first marks the attempt handled.
                _basicLoginController.LoginAttemptHandled();
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ChangeLoginTypeException)
            {
                throw;
            }
            catch (ForceWebLoginException)
            {
                throw;
            }
            catch (SecurityQuestionsNotSetException)
            {
                throw;
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (exception != null)
            {
                Log.Warn("Exception happened during basic authentication login", exception);

                // The exception is classified into an error type, then converted to an analytics
                // result sent with the login type and user name.
                var loginResult = FailedLoginAnalyticsHelper.ConvertLoginErrorType(FailedLoginAnalyticsHelper.ExtractLoginErrorType(exception));
                // The analytics task is not awaited, so login does not wait on it.
                TaskHelper.IgnoreAwait(_misPublicServiceClient.RegisterFailedLoginEvent(_loginType, loginResult, loginAttemptResult.Credential.UserName));

                await NotifyUIAboutPreviousLoginError(exception);
            }

            // Reached after success and after a handled failure; a null session here makes the
            // loop prompt again.
            _basicLoginController.LoginAttemptHandled();

            return session;
        }

        private ISession AuthenticateWithoutWebSso(string userName)
        {
            Log.ErrorFormat("WebSSO-less authenticatin, user name = '{0}'", userName);

            return new WebSSOLessSession(userName);
        }

        /// <summary>
        /// Tries the primary endpoint for the configured login type. A LoginException flagged as a
        /// connectivity or server error, with fallback allowed, switches the state to fallback and
        /// retries the same credentials at once: a server error on a Password login leads straight
        /// to PerformBasicAuthenticationFallback within the same attempt. Other errors propagate.
        /// </summary>
        private async Task<ISession> AuthenticateBasic(BasicAuthenticationState state)
        {
            ISession session = null;
            var switchToFallbackAuthentication = false;
            try
            {
                var credential = state.Credentials;
                switch (_loginType)
                {
                    case LoginType.Password:
                        session = await _authenticationServiceClient.PerformBasicAuthentication(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                        break;
                    case LoginType.SecurId:
                        session = await _authenticationServiceClient.PerformSecurIdAuthentication(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                        break;
                    case LoginType.NorteNo:
                        session = await _authenticationServiceClient.PerformNORTENOAuthentication(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                        break;
                    case LoginType.Digipass:
                        session = await _authenticationServiceClient.PerformDigipassAuthentication(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                        break;
                    default:
                        // Not a LoginException, so it never triggers fallback and ends in
                        // LoginDefaultMode's generic handler.
                        throw new ArgumentOutOfRangeException("LoginType=" + _loginType);
                }
            }
            catch (LoginException exception)
            {
                switchToFallbackAuthentication = exception.IsConnectivityOrServerError && !_disableAuthFallback;
                if (switchToFallbackAuthentication)
                {
                    Log.WarnFormat("Cannot authenticate with reason - '{0}', falling back to direct authentication",
                                   exception, exception.ErrorType);
                }
                else
                {
                    throw;
                }
            }

            if (switchToFallbackAuthentication)
            {
                // The flag stays in the state, so later attempts and the NextToken and NewPin
                // steps also use fallback endpoints until a fallback connectivity error resets it.
                state.UseFallbackAuthentication = true;
                session = await AuthenticateBasicFallback(state);
            }

            return session;
        }

        /// <summary>
        /// Fallback variant of AuthenticateBasic that always rethrows a LoginException. A
        /// connectivity or server error first clears the flag, so the next attempt starts on the
        /// primary endpoint and may fall back once more.
        /// </summary>
        private async Task<ISession> AuthenticateBasicFallback(BasicAuthenticationState state)
        {
            try
            {
                var credential = state.Credentials;
                switch (_loginType)
                {
                    case LoginType.Password:
                        return await _authenticationServiceClient.PerformBasicAuthenticationFallback(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                    case LoginType.SecurId:
                        return await _authenticationServiceClient.PerformSecurIdAuthenticationFallback(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                    case LoginType.NorteNo:
                        return await _authenticationServiceClient.PerformNORTENOAuthenticationFallback(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                    case LoginType.Digipass:
                        return await _authenticationServiceClient.PerformDigipassAuthenticationFallback(credential, _loginScope).WithWaitCancellation(state.CancellationToken);
                    default:
                        throw new ArgumentOutOfRangeException("LoginType=" + _loginType);
                }
            }
            catch (LoginException ex)
            {
                if (ex.IsConnectivityOrServerError)
                {
                    Log.InfoFormat("Connectivity error on fallback - switching back to basic for next attempts");
                    state.UseFallbackAuthentication = false;
                }

                throw;
            }
        }

        private void NotifyUIMessage(String message)
        {
            _basicLoginController.SetMessage(message);
        }

        /// <summary>
        /// Shows an error on the dialog; null does nothing. Any other exception type is wrapped
        /// with ErrorType Unknown and so takes the technical error path.
        /// </summary>
        private async Task NotifyUIAboutPreviousLoginError(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            var loginException = ex as LoginException ?? new LoginException("Unhandled login exception. See inner exception for details", LoginErrorType.Unknown, ex);

            // The listed types go to SetBusinessError by type alone, MissingWebSsoIWAMapping gets
            // the whole exception, and every other type, Unknown included, goes to the awaited
            // SetTechnicalError.
            switch (loginException.ErrorType)
            {
                case LoginErrorType.AccountLocked:
                case LoginErrorType.InvalidCredentials:
                case LoginErrorType.NewPinRejected:
                case LoginErrorType.PasswordExpired:
                case LoginErrorType.MasAuthenticationRequired:
                case LoginErrorType.IncorrectAuthenticationType:
                case LoginErrorType.IntegratedWindowsAuthenticationError:
                case LoginErrorType.TooLongPasscode:
                    _basicLoginController.SetBusinessError(loginException.ErrorType);
                    break;
                case LoginErrorType.MissingWebSsoIWAMapping:
                    _basicLoginController.SetMissingWebSsoIWAMappingError(loginException);
                    break;
                default:
                    await _basicLoginController.SetTechnicalError(loginException);
                    break;
            }
        }

        /// <summary>
        /// Fewer than 15 remaining days, or the EmulatePasswordExpiringSoon command-line switch,
        /// makes the warning due: 14 days is due and 15 is not. A due warning is shown unless the
        /// user is internal and the location is production-like.
        /// </summary>
        private async Task ShowPasswordExpiringWarningIfRequired(ISession session)
        {
            Log.Debug("Checking password remaining days.");
            var remainingDays = session.PasswordRemainingDays;

            var emulatePasswordExpiringSoon = (remainingDays != null && remainingDays < 15) || _commandLineArguments.EmulatePasswordExpiringSoon;

            var shouldDisplayWarning = session.IsUserInternal && _toolbarContext.Location.IsProductionLike;

            if (emulatePasswordExpiringSoon && !shouldDisplayWarning)
            {
                Log.InfoFormat("Password will expire in {0} days. Showing password expiration dialog.", remainingDays);
                await _basicLoginController.WarnPasswordExpiring(remainingDays.Value);
            }
        }

        /// <summary>
        /// Only a password session whose user has no security questions and is neither internal nor
        /// an Rbas user gets the dialog and returns its answer. All others get false without a
        /// dialog, which makes PerformAuthentication keep the session.
        /// </summary>
        private async Task<Boolean> ShowSetSecurityQuestionsIfRequired(ISession session)
        {
            Log.Debug("Checking if security questions are set.");
            if (session.LoginType == LoginType.Password && !session.HasSecurityQuestions && !session.IsUserInternal && !session.IsRbasUser)
            {
                Log.InfoFormat("Security questions are not set. Showing set security questions dialog.");
                return await _basicLoginController.ShowSetSecurityQuestions();
            }

            return false;
        }
    }
}
