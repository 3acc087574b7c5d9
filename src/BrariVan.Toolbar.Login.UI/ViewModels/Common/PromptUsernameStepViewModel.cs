/*
 * Binds the username screen to PromptUsernameStep. The text and the remember checkbox start from
 * the step's authentication context, and ContinueCommand hands a username and the checkbox state
 * to the step. The shared security-device links are exposed for the view. If the automation
 * credentials provider supplies credentials, the step is continued automatically with that
 * username.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    /// <summary>
    /// View model for the <see cref="PromptUsernameStep"/>.
    /// </summary>
    public class PromptUsernameStepViewModel : StepViewModel<PromptUsernameStep>
    {
        private readonly IAutomationCredentialsProvider _automationCredentialsProvider;
        private static readonly ILog Log = LogManager.GetLogger<PromptUsernameStepViewModel>();
        private string _usernameInput;
        private bool _rememberUsername;

        public IManageSecurityDeviceViewModel ManageSecurityDeviceViewModel { get; }

        public ICommand ContinueCommand { get; }

        public string UsernameInput
        {
            get => _usernameInput;

            set
            {
                // An equal value returns early, so bindings get no PropertyChanged for a write
                // that changes nothing; strings compare by value here.
                if (value == _usernameInput)
                {
                    return;
                }

                _usernameInput = value;
                OnPropertyChanged();
            }
        }

        public bool RememberUsername
        {
            get => _rememberUsername;

            set
            {
                if (value == _rememberUsername)
                {
                    return;
                }

                _rememberUsername = value;
                OnPropertyChanged();
            }
        }

        public PromptUsernameStepViewModel(
            PromptUsernameStep step,
            IToolbarContext toolbarContext,
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarUIFeedbackService toolbarUIFeedbackService,
            IManageSecurityDeviceViewModel manageSecurityDeviceViewModel)
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {
            _automationCredentialsProvider = automationCredentialsProvider;
            ManageSecurityDeviceViewModel = manageSecurityDeviceViewModel;
            // The command's string parameter becomes the username. Continue does not read
            // UsernameInput, so the view must pass the text as the parameter.
            ContinueCommand = new ActionCommand<string>(Continue);
            // Seeding through the setters raises PropertyChanged for any value that differs from
            // the initial null or false.
            UsernameInput = Step.AuthenticationContext.Username;
            RememberUsername = Step.AuthenticationContext.RememberUsername;
            // ContinueWith is given no scheduler, so this continuation runs on the current task
            // scheduler, not necessarily the UI thread. It feeds the provided user name to
            // Continue as if the user had clicked.
            _automationCredentialsProvider.GetProvidedCredentials().ContinueWith(task =>
            {
                if (!task.IsCompleted)
                {
                    return;
                }

                Continue(task.Result.UserName);
            });
        }

        public void Continue(string username)
        {
            Log.Info($"Continue clicked. Username: '{username}', Remember choice: {RememberUsername}");
            // The step receives the argument, not UsernameInput, together with the current
            // RememberUsername value.
            Step.SetUsernameAndContinue(username, RememberUsername);
        }
    }
}
