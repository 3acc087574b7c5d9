/*
 * Drives the SecurID login form on top of LoginFormViewModelBase, which supplies the shared
 * services, error display and credential handling this class builds on. The constructor wraps each
 * link handler in an analytics reporter from the injected factory and exposes it as a command, so
 * each click is reported as a public feature-usage event tagged with the current login type.
 * Business errors from a login attempt go through SetBusinessError, which adds SecurID messages
 * for locked tokens and rejected PINs and hands the rest to the base class. The button row is
 * rebuilt on each read of LoginActions, and Decommissioned reads a public feature flag on each
 * access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.SecurIdLoginForm
{
    [ManualRegistration]
    class SecureIdLoginFormViewModel : LoginFormViewModelBase, ISecureIdLoginFormViewModel
    {
        private readonly ISecureIdHelpService _secureIdHelpService;
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;

        /// <summary>
        /// Hyperlink markup whose {0} placeholder takes the name of the property the link's Command
        /// binds to, as SetSecureIdAccountLockedError does with "Handler2".
        /// </summary>
        private readonly string _dbSupportPlusLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">dbSupportPlus</Hyperlink>";

        public SecureIdLoginFormViewModel(
            System.Func<ISupportService> supportServiceFactory,
            IPasswordService passwordService,
            IToolbarContext toolbarContext,
            IProxySettingsService proxySettingsService,
            ISecureIdHelpService secureIdHelpService,
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarApplicationResourceFinder resourceFinder,
            IDefaultBrowserService defaultBrowserService,
            IPublicFeatureFlagManager publicFeatureFlagManager,
            IActionWithAnalyticFactory actionWithAnalyticFactory,
            AuthSettings authSettings,
            LoginSettings loginSettings,
            System.IObserver<WorkflowAction> workflowActionsSubject)
            : base(
                supportServiceFactory,
                passwordService,
                toolbarContext,
                proxySettingsService,
                automationCredentialsProvider,
                resourceFinder,
                defaultBrowserService,
                actionWithAnalyticFactory,
                authSettings,
                loginSettings,
                workflowActionsSubject)
        {
            _secureIdHelpService = secureIdHelpService;
            _publicFeatureFlagManager = publicFeatureFlagManager;

            // The event is built inside a lambda, so LoginSettings.LoginType is read when a click
            // is reported rather than when the view model is constructed.
            HelpWithSecurIdCommand = new AwaitableActionCommand(
                actionWithAnalyticFactory.WrapFuncWithAnalyticReport(
                    HelpWithSecureId,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Help With SecureId",
                        LoginSettings.LoginType.ToWireFormat()),
                    AnalyticType.Public));
            
            OpenActivationInstructionCommand = new AwaitableActionCommand(
                actionWithAnalyticFactory.WrapFuncWithAnalyticReport(
                    OnOpenActivationInstruction,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Open Activation Instruction",
                        LoginSettings.LoginType.ToWireFormat()), AnalyticType.Public));
            
            // Uses the synchronous action wrapper because switching to MSA only publishes a
            // workflow action and has nothing to await.
            LoginWithMsaCommand = new ActionCommand(
                actionWithAnalyticFactory.WrapActionWithAnalyticReport(
                    OnChangeLoginTypeToMsa,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Login With MSA",
                        LoginSettings.LoginType.ToWireFormat()), AnalyticType.Public));
            
            NotificationDbSupportPlusCommand = new AwaitableActionCommand(
                actionWithAnalyticFactory.WrapFuncWithAnalyticReport(
                    OnDbSupportPlusCommand,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Open DbSupport Plus",
                        LoginSettings.LoginType.ToWireFormat()), AnalyticType.Public));
        }

        /// <summary>
        /// Private because its only use is the dbSupportPlus hyperlink inside the locked-token
        /// message, not a binding from the view.
        /// </summary>
        private IAsyncCommand NotificationDbSupportPlusCommand { get; }
        public ICommand OpenActivationInstructionCommand { get; }
        public ICommand LoginWithMsaCommand { get; }

        /// <summary>
        /// Reads the flag on every access rather than caching it; false is passed as the fallback
        /// value the manager returns when it cannot supply one.
        /// </summary>
        public bool Decommissioned =>
                _publicFeatureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.decomission_secure_id", false);
        

        /// <summary>
        /// Overrides the base labels so the credential control asks for a passcode; the stub uses
        /// the same texts.
        /// </summary>
        protected override string GetPasswordLabel()
        {
            return "Passcode";
        }

        protected override string GetPasswordWatermark()
        {
            return "Enter your Passcode";
        }

        public ICommand HelpWithSecurIdCommand { get; }

        /// <summary>
        /// Gets a fresh support service from the factory and opens dbSupportPlus on a thread pool
        /// thread, keeping the UI thread free; any failure is logged and shown as a global
        /// notification instead of reaching the command.
        /// </summary>
        private async Task OnDbSupportPlusCommand()
        {
            try
            {
                await TaskHelper.RunOnThreadPool(() => SupportServiceFactory().OpenDbSupportPlusAsync());
            }
            catch (System.Exception ex)
            {
                Log.Error("An error occurred while opening dbSupportPlus", ex);
                SetError("Failed to open My Devices Self Service.", NotificationCause.Global);
            }
        }

        /// <summary>
        /// Opens the activation instructions article in the default browser; exceptions are not
        /// caught here and pass to the analytics-wrapped command.
        /// </summary>
        private async Task OnOpenActivationInstruction()
        {
            await DefaultBrowserService.OpenUrlAsync("https://helpdesk.example/supportportal.do#/article/KB0335035");
        }
        
        /// <summary>
        /// Asks the surrounding workflow to switch to MSA by publishing OpenMSA on the shared
        /// subject; the form itself changes no state.
        /// </summary>
        private void OnChangeLoginTypeToMsa()
        {
            WorkflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.OpenMSA));
        }

        public override void SetBusinessError(LoginErrorType errorType)
        {
            switch (errorType)
            {
                // NotAuthenticatedUser is ignored on purpose for this form, so no message appears.
                case LoginErrorType.NotAuthenticatedUser:
                    return;

                // For example, AccountLocked on an internal location shows the token-unlock
                // message with two links, while any other location gets the base account-locked
                // text.
                case LoginErrorType.AccountLocked:
                    if (ToolbarContext.Location.IsInternal)
                    {
                        SetSecureIdAccountLockedError();
                    }
                    else
                    {
                        SetAccountLockedError();
                    }

                    return;
                
                case LoginErrorType.NewPinRejected:
                    SetNewPinRejected();
                    return;

                // Every other error type keeps the base class message.
                default:
                    base.SetBusinessError(errorType);
                    break;
            }
        }

        /// <summary>
        /// Builds a global notification with two hyperlinks; the names Handler and Handler2 appear
        /// in the same order as the two commands passed after the cause, the first reusing the base
        /// MyDevice link and command.
        /// </summary>
        private void SetSecureIdAccountLockedError()
        {
            SetError(
                $"Your token is locked, please use {MyDeviceLinkFormat.FormatWithArguments("Handler")} " +
                $"to unlock it. If you need further help, please contact {_dbSupportPlusLinkFormat.FormatWithArguments("Handler2")}.",
                NotificationCause.Global,
                NotificationMyDeviceCommand,
                NotificationDbSupportPlusCommand);
        }

        /// <summary>
        /// Points the user to support through the base support link and the base contacts command.
        /// </summary>
        private void SetNewPinRejected()
        {
            SetError(
                $"New PIN was rejected. Please try again, if the problem persists contact {SupportLinkFormat.FormatWithArguments("Handler")}",
                NotificationCause.Global,
                NotificationContactsCommand);
        }

        /// <summary>
        /// Creates a new array on each read, so the proxy-settings button follows LoginMode at the
        /// moment the view reads it: five buttons in Primary mode, four otherwise.
        /// </summary>
        public override ILoginViewButtonAction[] LoginActions => GetLoginActions().ToArray();

        private IEnumerable<ILoginViewButtonAction> GetLoginActions()
        {
            yield return CreateResetPinCommand();
            yield return RegisterSecurityDeviceAction();
            yield return CreateInfoAndSupportAction();
            
            // Connectivity settings are offered only in the primary login mode.
            if (LoginMode == LoginMode.Primary)
            {
                yield return CreateProxySettingAction();
            }
            
            yield return CreateSecurityAwarenessAction();
        }

        /// <summary>
        /// The Reset PIN button reuses the base OnContactsCommand handler but is reported under its
        /// own analytics label.
        /// </summary>
        private LoginViewButtonAction CreateResetPinCommand()
        {
            return new LoginViewButtonAction(ResourceFinder.FindImageResource("ResetPasswordIcon"), "Reset PIN", "ResetPinButton", ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(OnContactsCommand, () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Reset PIN", LoginSettings.LoginType.ToWireFormat()), AnalyticType.Public));
        }
        
        /// <summary>
        /// Shows the SecurID infographic on the thread pool; errors are only logged, so the user
        /// sees no message if it fails.
        /// </summary>
        private Task HelpWithSecureId()
        {
            return TaskHelper.LogAndIgnoreExceptions(
                TaskHelper.RunOnThreadPool(() => _secureIdHelpService.ShowInfographic()),
                Log, "Exception happened while opening SecureID help");
        }
    }
    
}
