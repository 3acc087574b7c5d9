/*
 * Provides a password login form that keeps the shared login form base and changes only the
 * password field's label and watermark and the buttons shown under the form. The constructor
 * passes every dependency to the base unchanged. The base then reads the two overrides to word the
 * credential field. LoginActions rebuilds its array from an iterator on each read, so the buttons
 * follow the current LoginMode.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm
{
    /// <summary>
    /// Same form as the base with "Security Code" wording and no Reset PIN button.
    /// </summary>
    [ManualRegistration]
    class DigipassLoginFormViewModel : LoginFormViewModelBase, IPasswordLoginFormViewModel
    {
        /// <summary>
        /// Holds no state of its own; every service and setting is stored by the base, which the
        /// helper calls below depend on.
        /// </summary>
        public DigipassLoginFormViewModel(
            System.Func<ISupportService> supportServiceFactory,
            IPasswordService passwordService,
            IToolbarContext toolbarContext,
            IProxySettingsService proxySettingsService,
            IAutomationCredentialsProvider automationCredentialsProvider,
            IToolbarApplicationResourceFinder resourceFinder,
            IDefaultBrowserService defaultBrowserService,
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
        }

        protected override string GetPasswordLabel()
        {
            // The design-time stub passes this same text to its CredentialControlViewModel, so
            // change both together.
            return "Security Code";
        }

        protected override string GetPasswordWatermark()
        {
            // Must stay paired with the stub's watermark so the preview matches the running form.
            return "Enter Security Code";
        }

        /// <summary>
        /// Each read returns a new array, so two reads never give the same instance.
        /// </summary>
        public override ILoginViewButtonAction[] LoginActions => GetLoginActions().ToArray();

        private IEnumerable<ILoginViewButtonAction> GetLoginActions()
        {
            // Order here is the on-screen button order; the proxy action is added only for a
            // first-time user.
            yield return RegisterSecurityDeviceAction();
            yield return CreateInfoAndSupportAction();
            
            // A LoginMode other than Primary gives three buttons. Primary gives four, with the
            // proxy button placed just before Security Awareness.
            if (LoginMode == LoginMode.Primary)
            {
                yield return CreateProxySettingAction();
            }
            
            // Always the last button, whatever the mode.
            yield return CreateSecurityAwarenessAction();
        }
    }
}
