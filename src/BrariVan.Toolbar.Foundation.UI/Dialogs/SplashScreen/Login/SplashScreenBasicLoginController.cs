/*
 * Runs the login dialogs shown on the splash screen and hands each user answer back as a task. The
 * login and new-PIN view models are built once in the constructor and reused, while the
 * next-token, password-expiring and security-question view models are built fresh on each call. A
 * login attempt races the credentials typed into the form against a completion source that
 * ShowError fills when the limited-login workflow yields a user name. Changes to the login form
 * state go through the main-thread scheduler. Waits for user input run inside the performance
 * monitor's ExtractWaiting scope.
 */
using System;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal class SplashScreenBasicLoginController : IBasicLoginController
    {
        private readonly INextTokenViewModelFactory _nextTokenViewModelFactory;
        private readonly IPasswordExpiringViewModelFactory _passwordExpiringViewModelFactory;
        private readonly ISetSecurityQuestionsViewModelFactory _setSecurityQuestionsViewModelFactory;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;
        private readonly ISplashScreenWorkflow _splashScreenWorkflow;
        private readonly ILimitedLoginWorkflow _limitedLoginWorkflow;
        private readonly ILoginViewModel _loginViewModel;
        private readonly IMainThreadScheduler _mainThreadScheduler;
        private readonly IPerformanceMonitor _performanceMonitor;
        private readonly AuthSettings _authSettings;
        private readonly LoginSettings _loginSettings;
        private readonly INewPinViewModel _newPinViewModel;

        private static readonly ILog Log = LogManager.GetLogger<SplashScreenBasicLoginController>();

        /// <summary>
        /// Not readonly because it is replaced at the end of every login attempt. Until then it
        /// carries a limited-mode user name from ShowError to the pending or next
        /// GetLoginAttemptFromUser call.
        /// </summary>
        private TaskCompletionSource<string> _limitedLoginCompletionSource = new TaskCompletionSource<string>();

        public SplashScreenBasicLoginController(
            ISplashScreenWorkflow splashScreenWorkflow,
            ILimitedLoginWorkflow limitedLoginWorkflow,
            ILoginViewModelFactory loginViewModelFactory,
            INextTokenViewModelFactory nextTokenViewModelFactory,
            INewPinViewModelFactory newPinViewModelFactory,
            IPasswordExpiringViewModelFactory passwordExpiringViewModelFactory,
            ISetSecurityQuestionsViewModelFactory setSecurityQuestionsViewModelFactory,
            ISplashScreenProgressViewModelFactory progressViewModelFactory,
            IMainThreadScheduler mainThreadScheduler,
            IPerformanceMonitor performanceMonitor,
            AuthSettings authSettings,
            LoginSettings loginSettings)
        {
            _splashScreenWorkflow = splashScreenWorkflow;
            _limitedLoginWorkflow = limitedLoginWorkflow;
            _nextTokenViewModelFactory = nextTokenViewModelFactory;
            _passwordExpiringViewModelFactory = passwordExpiringViewModelFactory;
            _setSecurityQuestionsViewModelFactory = setSecurityQuestionsViewModelFactory;
            _progressViewModelFactory = progressViewModelFactory;
            _mainThreadScheduler = mainThreadScheduler;
            _performanceMonitor = performanceMonitor;
            _authSettings = authSettings;
            _loginSettings = loginSettings;
            // These two view models live as long as the controller. ShowError re-shows the same
            // login view, and GetNewPinAttemptHandled reaches the same new-PIN view that
            // GetNewPinFromUser displayed.
            _loginViewModel = loginViewModelFactory.Create(authSettings, loginSettings);
            _newPinViewModel = newPinViewModelFactory.Create(authSettings, loginSettings);
        }

        /// <summary>
        /// Passes through the login view model's action stream, so subscribers see that view
        /// model's actions for the controller's whole life.
        /// </summary>
        public IObservable<WorkflowAction> WorkflowActions => _loginViewModel.WorkflowActions;

        public async Task<LoginAttemptResult> GetLoginAttemptFromUser()
        {
            Log.Debug("GetLoginAttemptFromUser");

            // The task is read once, so this attempt keeps racing the source that existed when it
            // began, even after the finally block swaps in a new one.
            var limitedMode = _limitedLoginCompletionSource.Task;

            // If ShowError already set a limited-mode result before this call, the login view is
            // not shown again. WhenAny then completes at once with that result.
            if (!limitedMode.IsCompleted)
                await _splashScreenWorkflow.Show(_loginViewModel);

            using (_performanceMonitor.ExtractWaiting())
            {
                var credentials = _loginViewModel.LoginFormViewModel.GetLoginAttemptFromUser();
                // Whichever finishes first decides the outcome: the form's credentials give
                // CredentialEntered, and a limited-login result gives the mapping below.
                var completed = await Task.WhenAny(credentials, limitedMode);

                try
                {
                    if (completed == limitedMode)
                    {
                        var limitedModeUserName = await limitedMode;

                        // A null user name from the limited login maps to TryAgainSelected and any
                        // other maps to LimitedModeSelected. It becomes the credential's user name
                        // with a null password.
                        var result = limitedModeUserName is null
                            ? LoginAttemptResultType.TryAgainSelected
                            : LoginAttemptResultType.LimitedModeSelected;

                        var networkCredential = new NetworkCredential(limitedModeUserName, (string)null);

                        return new LoginAttemptResult(result, networkCredential);
                    }

                    var enteredCredential = await credentials;

                    return new LoginAttemptResult(LoginAttemptResultType.CredentialEntered, enteredCredential);
                }
                finally
                {
                    // Runs on every exit, including exceptions. Without the reset, a completed
                    // limited-mode task would win the race on every later attempt.
                    _limitedLoginCompletionSource = new TaskCompletionSource<string>();
                }
            }
        }

        public async Task<SecureString> GetNextTokenFromUser()
        {
            Log.Debug("GetNextTokenFromUser");

            // A new view model is built for each token request, so no state carries over from an
            // earlier prompt.
            var nextTokenViewModel = _nextTokenViewModelFactory.Create(_authSettings, _loginSettings);
            await _splashScreenWorkflow.Show(nextTokenViewModel);

            using (_performanceMonitor.ExtractWaiting())
                return await nextTokenViewModel.GetNextToken();
        }

        public async Task<SecureString> GetNewPinFromUser()
        {
            Log.Debug("GetNewPinFromUser");

            await _splashScreenWorkflow.Show(_newPinViewModel);

            using (_performanceMonitor.ExtractWaiting())
                return await _newPinViewModel.GetNewPin();
        }

        public async Task WarnPasswordExpiring(int passwordRemainingDays)
        {
            Log.Debug("WarnPasswordExpiring");

            // The remaining day count goes to the view model. The method finishes only when that
            // view model's ValidationTask completes.
            var viewModel = _passwordExpiringViewModelFactory.Create(_authSettings, _loginSettings,
                passwordRemainingDays);
            await _splashScreenWorkflow.Show(viewModel);

            using (_performanceMonitor.ExtractWaiting())
                await viewModel.ValidationTask;
        }

        public void SetBusinessError(LoginErrorType errorType)
        {
            Log.Debug($"Set business error {errorType}");
            // The form is updated through the main-thread scheduler, so the caller can be on any
            // thread.
            _mainThreadScheduler.Invoke(() => _loginViewModel.LoginFormViewModel.SetBusinessError(errorType));
        }

        public async Task<bool> ShowSetSecurityQuestions()
        {
            Log.Debug("ShowSetSecurityQuestions");
            var viewModel = _setSecurityQuestionsViewModelFactory.Create(_authSettings, _loginSettings);
            await _splashScreenWorkflow.Show(viewModel);

            // Returns the bool produced by the security-questions view's ValidationTask.
            using (_performanceMonitor.ExtractWaiting())
                return await viewModel.ValidationTask;
        }

        public async Task SetTechnicalError(LoginException loginException)
        {
            Log.Debug("SetTechnicalError");

            // When limited mode applies, the limited-login error flow is awaited first. That flow
            // may fill the completion source or re-show the login view. Either way, the form's
            // technical error is set afterwards.
            if (_limitedLoginWorkflow.IsLimitedModeApplicable(null))
                await ShowError(loginException);

            _mainThreadScheduler.Invoke(() => _loginViewModel.LoginFormViewModel.SetTechnicalError());
        }

        public void SetMessage(string message)
        {
            Log.DebugFormat("SetMessage({0})", message);
            _mainThreadScheduler.Invoke(() => _loginViewModel.LoginFormViewModel.SetMessage(message));
        }

        public void SetMissingWebSsoIWAMappingError(LoginException loginException)
        {
            Log.Debug("SetMissingWebSsoIWAMappingError");
            // ShowError is not run here. It is handed to the form as a callback, which the form
            // invokes later.
            _mainThreadScheduler.Invoke(() => _loginViewModel.LoginFormViewModel
                .SetMissingIwaMappingAuthenticationError(() => ShowError(loginException)));
        }

        private async Task ShowError(LoginException loginException)
        {
            // A null result re-shows the shared login view. Otherwise the user name completes the
            // source. TrySetResult leaves an already-set result unchanged, so the first name wins
            // until the next attempt resets it.
            var limitedModeLogin = await _limitedLoginWorkflow.ShowError(loginException);

            if (limitedModeLogin is null)
                await _splashScreenWorkflow.Show(_loginViewModel);
            else
                _limitedLoginCompletionSource.TrySetResult(limitedModeLogin);
        }

        public void ClearPassword()
        {
            Log.Debug("ClearPassword");
            _mainThreadScheduler.Invoke(() => _loginViewModel.LoginFormViewModel.ClearPassword());
        }

        public void TryingTransparentAuthentication()
        {
            var progressViewModel = _progressViewModelFactory.CreateToolbarStartupProgress();
            progressViewModel.ProgressMediator.Report(ProgressStatus.Authenticating);
            // Show's task is not awaited, so this returns once the progress view has been
            // requested.
            _splashScreenWorkflow.Show(progressViewModel);
        }

        public void LoginAttemptHandled()
        {
            Log.Debug("LoginAttemptHandled");
            _mainThreadScheduler.Invoke(() => _loginViewModel.LoginFormViewModel.LoginAttemptHandled());
        }

        public void GetNewPinAttemptHandled()
        {
            Log.Debug("GetNewPinAttemptHandled");
            _mainThreadScheduler.Invoke(() => _newPinViewModel.GetNewPinAttemptHandled());
        }

        /// <summary>
        /// This controller always reports false.
        /// </summary>
        public bool DebugSkipRetry => false;
    }
}
