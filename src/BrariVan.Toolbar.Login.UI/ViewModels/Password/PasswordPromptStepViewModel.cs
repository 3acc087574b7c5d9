/*
 * Binds the password screen to PasswordPromptStep. The password is held as a SecureString.
 * ContinueCommand converts it to plain text, sets IsBusy and asks the step to authenticate.
 * ForgotPasswordCommand opens the reset-password page from whichever CIDP operations config the
 * public feature flag selects. When the automation provider supplies credentials, the password is
 * filled in and Continue runs without user input.
 */
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Login.Core.Steps.Password;
using BrariVan.Toolbar.Foundation.Security;
using System.Security;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Password
{
    /// <summary>
    /// View model for the password prompt step.
    /// </summary>
    public class PasswordPromptStepViewModel : StepViewModel<PasswordPromptStep>
    {
        private readonly IAutomationCredentialsProvider _automationCredentialsProvider;
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;
        private SecureString _password;

        public ICommand ContinueCommand { get; set; }

        public ICommand ForgotPasswordCommand { get; set; }

        public SecureString Password
        {
            get => _password;

            set
            {
                // SecureString does not overload ==, so this is a reference comparison: a new
                // instance raises PropertyChanged even when it holds the same characters.
                if (value == _password)
                {
                    return;
                }

                _password = value;
                OnPropertyChanged();
            }
        }

        public PasswordPromptStepViewModel(
            PasswordPromptStep step,
            IToolbarContext toolbarContext,
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarUIFeedbackService toolbarUIFeedbackService,
            IPublicFeatureFlagManager publicFeatureFlagManager)
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {
            _automationCredentialsProvider = automationCredentialsProvider;
            _publicFeatureFlagManager = publicFeatureFlagManager;
            ContinueCommand = new ActionCommand(Continue);
            ForgotPasswordCommand = new ActionCommand<string>(ForgotPassword);
            // The continuation runs on the current task scheduler, so Password may be set and
            // Continue called off the UI thread.
            automationCredentialsProvider.GetProvidedCredentials().ContinueWith(task =>
            {
                if (!task.IsCompleted)
                {
                    return;
                }

                // The plain password is converted and stored through the property first, because
                // Continue reads it back from Password.
                Password = task.Result.Password.ToSecureString();
                Continue();
            });
        }

        public void Continue()
        {
            IsBusy = true;
            // The password becomes plain text only for this call; IsBusy is reset when the task
            // ends, whatever its outcome.
            Step.SetPasswordAndAuthenticate(Password.ToPlainString())
                .ContinueWith(_ => IsBusy = false);
        }

        /// <summary>
        /// The flag name and default are the same ones the security-device links use, so the reset
        /// page follows the same config variant.
        /// </summary>
        private ICidpOperationsConfig CidpOperationsConfig => _publicFeatureFlagManager.GetFlagValue("toolbar.cidp_login.websso_device_management", false) ? _toolbarContext.Location.Environment.CidpOperationsConfig_WebSsoDeviceManagement : _toolbarContext.Location.Environment.CidpOperationsConfig;

        private void ForgotPassword(string commandParameter)
        {
            // The command parameter is ignored; OpenInSystemBrowser is inherited from the base
            // class.
            OpenInSystemBrowser(CidpOperationsConfig.ResetPasswordUri);
        }
    }
}
