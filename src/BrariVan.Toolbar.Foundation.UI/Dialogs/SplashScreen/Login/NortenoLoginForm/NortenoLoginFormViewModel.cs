/*
 * Login form view model for one-time-password sign-in, built on the shared login form base. It
 * adds a QR-code login that sends the entered user name to the workflow observer, and an embedded
 * help flow whose visibility it toggles. The help view model is created once in the constructor.
 * It gets a go-back command that only hides the panel, so leaving the help returns to the form.
 * The button row is rebuilt on every read of LoginActions.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoLoginForm
{
    [ManualRegistration]
    internal class NortenoLoginFormViewModel : LoginFormViewModelBase, INortenoLoginFormViewModel
    {
        private bool _nortenoHelpVisible;
        private bool _isNortenoOtp;

        public NortenoLoginFormViewModel(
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
            IObserver<WorkflowAction> workflowActionsSubject,
            INortenoHelpFactory nortenoHelpFactory) : base(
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
            QrCodeLoginCommand = new ActionCommand(OnQRCodeLogin);
            // The form starts in OTP mode; the QR path sets this back to true when it cannot go
            // on.
            IsNortenoOtp = true;
            
            // Going back from the first help step only hides the panel; the same help content is
            // kept for the next time it is shown.
            var goBackCommand = new ActionCommand(() => NortenoHelpVisible = false);
            // RegisterSecurityDeviceCommand and CloseRequestHandler are read after the base
            // constructor has run, so the factory gets whatever the base set up.
            NortenoHelpContent = nortenoHelpFactory.CreateHelpVm(goBackCommand, RegisterSecurityDeviceCommand, CloseRequestHandler);
            
            // The help panel stays hidden until ShowNortenoHelpCommand runs.
            NortenoHelpVisible = false;
            ShowNortenoHelpCommand = new ActionCommand(() => NortenoHelpVisible = true);
        }
        public bool NortenoHelpVisible
        {
            get => _nortenoHelpVisible; 
            private set
            {
                // Equal values return early so bindings get no change event; IsNortenoOtp below
                // follows the same rule.
                if (value == _nortenoHelpVisible) return;

                _nortenoHelpVisible = value;
                OnPropertyChanged();
            } 
        }
        public INortenoHelpViewModel NortenoHelpContent { get; }
        public ICommand ShowNortenoHelpCommand { get; }

        public bool IsNortenoOtp
        {
            get => _isNortenoOtp;
            set
            {
                if (value == _isNortenoOtp) return;

                _isNortenoOtp = value;
                OnPropertyChanged();
            }
        }

        private void OnQRCodeLogin()
        {
            // A null, empty or whitespace-only user name is rejected. For example, "  " trims to
            // "" and fails: the error is tied to the user name field, and the form returns to OTP
            // mode instead of starting the QR workflow.
            if (CredentialViewModel.UserName == null || "".Equals(CredentialViewModel.UserName.Trim()))
            {
                SetError("Please provide email first to generate QR login image", NotificationCause.UserName);
                IsNortenoOtp = true;
                return;
            }
            // The user name is sent untrimmed with the QRCodeLogin action; the observer decides
            // what happens next.
            WorkflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.QRCodeLogin, CredentialViewModel.UserName));
        }

        public ICommand QrCodeLoginCommand { get; }


        protected override string GetPasswordLabel()
        {
            return "OTP";
        }

        protected override string GetPasswordWatermark()
        {
            return "Enter your One Time Password";
        }

        /// <summary>
        /// A new array is built on every read, so a change of LoginMode shows up the next time
        /// bindings read the property.
        /// </summary>
        public override ILoginViewButtonAction[] LoginActions => GetLoginActions().ToArray();

        private IEnumerable<ILoginViewButtonAction> GetLoginActions()
        {
            yield return CreateInfoAndSupportAction();

            // The proxy settings button is added only in primary mode. Outside it the row holds
            // two actions instead of three.
            if (LoginMode == LoginMode.Primary)
            {
                yield return CreateProxySettingAction();
            }
            yield return CreateSecurityAwarenessAction();
        }
    }
}
