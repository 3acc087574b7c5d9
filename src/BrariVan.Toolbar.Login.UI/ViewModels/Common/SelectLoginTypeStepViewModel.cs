/*
 * Backs the login-type choice screen. On creation it works out which login types to offer from the
 * step's authentication context. Each choice the user makes, and also a finished
 * automation-credentials lookup, goes through Continue to the step with the chosen type.
 */
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public class SelectLoginTypeStepViewModel : StepViewModel<SelectLoginTypeStep>
    {
        /// <summary>
        /// Source of credentials for automated runs; only its GetProvidedCredentials task is used,
        /// once, in the constructor.
        /// </summary>
        private readonly IAutomationCredentialsProvider _automationCredentialsProvider;
        private static readonly ILog Log = LogManager.GetLogger<SelectLoginTypeStepViewModel>();

        public ICommand ContinueCommand { get; }

        /// <summary>
        /// These are plain auto-properties with no change notification, so they are set only by
        /// DetermineAvailableLoginTypes in the constructor.
        /// </summary>
        public bool IsNortenoEnabled { get; set; }
        public bool IsAzureMFAEnabled { get; set; }
        public bool IsPasswordEnabled { get; set; }
        public bool IsDigipassEnabled { get; set; }

        public SelectLoginTypeStepViewModel(SelectLoginTypeStep step, 
            IToolbarContext toolbarContext, 
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarUIFeedbackService toolbarUIFeedbackService) 
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {
            _automationCredentialsProvider = automationCredentialsProvider;
            // The command parameter must be a LoginType, which is passed straight to Continue.
            ContinueCommand = new ActionCommand<LoginType>(Continue);

            // The flags are set before the credentials lookup starts, so they are in place even if
            // automation continues at once.
            DetermineAvailableLoginTypes();

            // When the automation-credentials task ends, the step continues with Password; the
            // task's result value is not read here.
            _automationCredentialsProvider.GetProvidedCredentials()
                .ContinueWith(task =>
                {
                    if (!task.IsCompleted)
                    {
                        return;
                    }

                    Continue(LoginType.Password);
                });
        }

        /// <summary>
        /// Sets the Is*Enabled flags. Password is offered only when Any authentication (not TwoFA) is
        /// required, unless it is the fixed login type.
        /// </summary>
        private void DetermineAvailableLoginTypes()
        {
            if (Step.AuthenticationContext.CanChangeLoginType)
            {
                IsNortenoEnabled = true;
                IsAzureMFAEnabled = true;
                // When the type can be changed, Password is offered only if RequiredAuthentication
                // is Any, and the other three types are always offered.
                IsPasswordEnabled = Step.AuthenticationContext.RequiredAuthentication == RequiredAuthentication.Any;
                IsDigipassEnabled = true;
            }
            else
            {
                // A fixed type enables only its own flag and leaves the other three false.
                switch (Step.AuthenticationContext.LoginType)
                {
                    case LoginType.Password:
                        IsPasswordEnabled = true;
                        break;
                    case LoginType.AzureMFA:
                        IsAzureMFAEnabled = true;
                        break;
                    case LoginType.NorteNo:
                        IsNortenoEnabled = true;
                        break;
                    case LoginType.Digipass:
                        IsDigipassEnabled = true;
                        break;
                    // Any other fixed type is logged and then treated like a changeable one, with
                    // the same rule for Password.
                    default:
                        Log.Error($"Login type '{Step.AuthenticationContext.LoginType}' is not a valid option at this step. Enabling all options.");

                        IsNortenoEnabled = true;
                        IsAzureMFAEnabled = true;
                        IsPasswordEnabled = Step.AuthenticationContext.RequiredAuthentication == RequiredAuthentication.Any;
                        IsDigipassEnabled = true;

                        break;
                }
            }
        }

        public void Continue(LoginType loginType)
        {
            Step.SetLoginTypeAndContinue(loginType);
        }
    }
}
