/*
 * Base for one stage of the login flow: a caller awaits NextStep, and the step completes that task
 * once with the step to move to. Transitions come from user actions, such as changing the username
 * or login type, or from HandleLoginResult. On success it records the result in the
 * AuthenticationContext and moves to the authenticated step; on failure it may show an error but
 * stays put. IsError and ErrorText raise PropertyChanged only on real changes, and cancelling the
 * token cancels the pending task.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Login.Core.Backend;
using Common.Logging;


namespace BrariVan.Toolbar.Login.Core.Steps.Base
{
    public abstract class Step : IStep, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger<Step>();

        protected IStepFactory _stepFactory;
        protected CancellationToken CancellationToken;

        /// <summary>
        /// Completes at most once: the first TrySetResult or TrySetCanceled wins. Any later
        /// transition or cancellation on this instance is silently ignored.
        /// </summary>
        private TaskCompletionSource<Step> _tcs = new TaskCompletionSource<Step>();

        protected Step(IStepFactory stepFactory,
            AuthenticationContext authenticationContext)
        {
            _stepFactory = stepFactory;
            AuthenticationContext = authenticationContext;
        }

        public virtual bool IsTerminal => false;

        public AuthenticationContext AuthenticationContext { get; }

        private bool _isError;

        public bool IsError
        {
            get => _isError;
            protected set
            {
                // The equality guard suppresses redundant notifications. For example, CloseError
                // when no error is shown raises no PropertyChanged.
                if(value == _isError)
                    return;

                _isError = value;
                OnPropertyChanged();
            }
        }

        private string _errorText;

        public string ErrorText
        {
            get => _errorText;
            protected set
            {
                if(value == _errorText)
                    return;

                _errorText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Every call returns the same task and adds another Cancel registration. A token that is
        /// already cancelled runs Cancel at once, so the returned task is cancelled before the
        /// caller awaits it.
        /// </summary>
        public virtual Task<Step> NextStep(CancellationToken cancellationToken)
        {
            Log.Debug($"Awaiting next step transition from {GetType().Name}.");

            CancellationToken = cancellationToken;

            cancellationToken.Register(Cancel);

            return _tcs.Task;
        }

        private void Cancel()
        {
            Log.Warn($"Step {GetType().Name} was cancelled.");

            _tcs.TrySetCanceled();
        }

        public void CloseError()
        {
            IsError = false;
        }

        public void ShowError(string errorText)
        {
            Log.Warn($"Showing error message: '{errorText}'.");

            // ErrorText is set before IsError, so listeners reacting to IsError turning true read
            // the new message.
            ErrorText = errorText;

            IsError = true;
        }

        public void ChangeUsername()
        {
            Log.Info($"User requested to change username on step {GetType().Name}.");
            TransitionToNextStep(_stepFactory.CreatePromptUsernameStep(AuthenticationContext));
        }

        public void ChangeLoginType()
        {
            Log.Info($"User requested to change login type on step {GetType().Name}.");
            TransitionToNextStep(_stepFactory.CreateSelectLoginTypeStep(AuthenticationContext));
        }

        /// <summary>
        /// next may be null. The log then prints "null", and the awaiting task completes with a
        /// null step.
        /// </summary>
        protected virtual void TransitionToNextStep(Step next)
        {
            Log.Debug($"Completing transition from {GetType().Name} to {next?.GetType().Name ?? "null"}.");
            _tcs.TrySetResult(next);
        }

        #region User response

        /// <summary>
        /// Only the success branch transitions. The result is stored in the context before the
        /// authenticated step is built from that same context. On failure the task stays pending:
        /// the four mapped error groups show a message, while a null ErrorType and the listed codes
        /// return with no visible change. An enum value not listed here throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected void HandleLoginResult(LoginAttemptResult result)
        {
            Step nextStep;

            if (result.IsSuccessful)
            {
                Log.Info("Authentication successful.");
                AuthenticationContext.SetAuthenticationResult(result);
                nextStep = _stepFactory.CreateAuthenticatedStep(AuthenticationContext);
            }
            else
            {
                Log.Warn($"Authentication failed. Error: {result.ErrorType}");
                switch (result.ErrorType)
                {
                    case null:
                        return;

                    case LoginErrorType.InvalidCredentials:
                        ShowError(
                            "Incorrect login details. Please verify the combination of username and password and try again.");
                        return;

                    case LoginErrorType.AccountLocked:
                        ShowError(
                            "Your account is locked. Please contact support or try again later.");
                        return;

                    case LoginErrorType.PasswordExpired:
                        ShowError("Your password has expired. Please reset your password.");
                        return;

                    case LoginErrorType.Unknown:
                    case LoginErrorType.Other:
                    case LoginErrorType.InvalidServerResponse:
                        ShowError("General error.");
                        return;

                    case LoginErrorType.TooLongPasscode:
                    case LoginErrorType.NewPinRejected:
                    case LoginErrorType.NonNortenoUser:
                    case LoginErrorType.InactiveNortenoLicense:
                    case LoginErrorType.RetiredNortenoLicense:
                    case LoginErrorType.NotAuthenticatedUser:
                    case LoginErrorType.IncorrectAuthenticationType:
                        return;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            TransitionToNextStep(nextStep);
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
