/*
 * Login form view model for ordinary password sign-in. It turns password-specific login errors
 * into messages with an embedded hyperlink, bound to a private command that resets the password or
 * changes an expired one. All other errors are left to the base class. The reset button and both
 * link commands wrap the async handlers with analytics reporting, told apart by their event
 * labels. Reset goes through the workflow observer when the environment has no reset URI, and
 * through the password service otherwise. Change always uses the password service. A failure to
 * open the page becomes a global error.
 */
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm
{
    [ManualRegistration]
    internal class PasswordLoginFormViewModel : LoginFormViewModelBase, IPasswordLoginFormViewModel
    {
        /// <summary>
        /// The doubled braces come out of formatting as literal braces. Formatting with "Handler"
        /// gives Command="{Binding Handler}", the name every call here uses.
        /// </summary>
        private readonly string _requestNewUatPasswordLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">Request New UAT Password</Hyperlink>";
        private readonly string _changeYourPasswordLinkFormat = "<Hyperlink Command=\"{{Binding {0}}}\">here</Hyperlink>";

        public PasswordLoginFormViewModel(
            Func<ISupportService> supportServiceFactory,
            IPasswordService passwordService,
            IToolbarContext toolbarContext,
            IProxySettingsService proxySettingsService,
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarApplicationResourceFinder resourceFinder,
            IDefaultBrowserService defaultBrowserService,
            IActionWithAnalyticFactory actionWithAnalyticFactory,
            AuthSettings authSettings,
            LoginSettings loginSettings,
            IObserver<WorkflowAction> workflowActionsSubject) : base(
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
                workflowActionsSubject
                )
        {
            // Command behind the link in the invalid-credentials error. Its analytics event
            // differs from the reset button's only in the action label: "Open Notification Link"
            // instead of "Open Link".
            NotificationResetPasswordCommand = new AwaitableActionCommand(
                actionWithAnalyticFactory.WrapFuncWithAnalyticReport(
                    OnResetPassword,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Notification Link", "Reset Password", LoginSettings.LoginType.ToWireFormat()),
                    AnalyticType.Public));
            // Command behind the link in the password-expired warning.
            NotificationChangeYourPasswordCommand = new AwaitableActionCommand(
                actionWithAnalyticFactory.WrapFuncWithAnalyticReport(
                    OnChangeYourPassword,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Notification Link", "Change Password", LoginSettings.LoginType.ToWireFormat()),
                    AnalyticType.Public));
        }

        private IAsyncCommand NotificationResetPasswordCommand { get; }

        private IAsyncCommand NotificationChangeYourPasswordCommand { get; }
        public override ILoginViewButtonAction[] LoginActions => GetLoginActions().ToArray();

        protected override string GetPasswordLabel()
        {
            return "Password";
        }


        protected override string GetPasswordWatermark()
        {
            return "Enter your Password";
        }

        public override void SetBusinessError(LoginErrorType errorType)
        {
            switch (errorType)
            {
                case LoginErrorType.PasswordExpired:
                    SetPasswordExpiredError();
                    break;
                // These two types share one message and one reset link.
                case LoginErrorType.InvalidCredentials:
                case LoginErrorType.NotAuthenticatedUser:
                    SetInvalidCredentialsError();
                    break;
                case LoginErrorType.AccountLocked:
                    SetAccountLockedError();
                    break;
                default:
                    base.SetBusinessError(errorType);
                    return;
            }
        }
        private async Task OnResetPassword()
        {
            // Without a configured reset URI, the reset is handed to the workflow as a
            // ResetPassword action with no payload, and the password service is not asked.
            if (ToolbarContext.Location.Environment.ResetPasswordUri == null)
            {
                WorkflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.ResetPassword, null));
                return;
            }
            // Only a false result is handled; on success the form is left as it is.
            var succeeded = await PasswordService.TryOpenResetPasswordSite();

            if (!succeeded)
            {
                SetError(FailedToOpenLinkError, NotificationCause.Global);
                return;
            }
        }

        private void SetPasswordExpiredError()
        {
            // The expired password is cleared before the warning appears. The warning carries the
            // change-password command for its link.
            CredentialViewModel.ClearPassword();
            SetWarning($"You must change your password. Please click {_changeYourPasswordLinkFormat.FormatWithArguments("Handler")}", NotificationChangeYourPasswordCommand);
        }

        private async Task OnChangeYourPassword()
        {
            var succeeded = await PasswordService.TryOpenChangeExpiredPasswordSiteInDefaultBrowser();

            if (!succeeded)
            {
                SetError(FailedToOpenLinkError, NotificationCause.Global);
                return;
            }
        }

        private void SetInvalidCredentialsError()
        {
            ClearPassword();
            // Production shows a plain message. Other environments add a link to request a new
            // test password, for example "Incorrect username or UAT password." followed by the
            // Request New UAT Password hyperlink. The error is tied to the password field.
            var text = IsProduction ? "Incorrect username or password" : $"Incorrect username or UAT password. {_requestNewUatPasswordLinkFormat.FormatWithArguments("Handler")}";
            SetError(text, NotificationCause.Password, NotificationResetPasswordCommand);
        }


        /// <summary>
        /// Buttons in display order: reset, register device, info and support, proxy settings
        /// (primary mode only), security awareness. Outside primary mode there are four instead of
        /// five.
        /// </summary>
        private IEnumerable<ILoginViewButtonAction> GetLoginActions()
        {
            yield return CreateResetPasswordCommand();
            yield return RegisterSecurityDeviceAction();
            yield return CreateInfoAndSupportAction();

            if (LoginMode == LoginMode.Primary)
            {
                var proxySettingAction = CreateProxySettingAction();
                yield return proxySettingAction;
            }
            yield return CreateSecurityAwarenessAction();
        }

        private LoginViewButtonAction CreateResetPasswordCommand()
        {
            // The label depends on IsProduction, the same flag that picks the invalid-credentials
            // text.
            var text = IsProduction ? "Reset Password" : "Reset UAT Password";
            // The button runs OnResetPassword through the analytics wrapper, so it makes the same
            // URI-or-workflow choice as the error link.
            return new LoginViewButtonAction(
                ResourceFinder.FindImageResource("ResetPasswordIcon"),
                text,
                "ResetPasswordButton",
                ActionWithAnalyticFactory.WrapFuncWithAnalyticReport(
                    OnResetPassword,
                    () => FeatureUsageEvent.Create(FeatureCategories.Authentication, "Open Link", "Reset Password", LoginSettings.LoginType.ToWireFormat()),
                    AnalyticType.Public));
        }
    }
}
