/*
 * Builds the login view model for the given auth and login settings and remembers the last one
 * built. Each Create makes a new action subject and wires it into a switch header, a login form
 * chosen by login type, and the LoginViewModel that exposes it, so all three share one stream.
 * Services arrive through the constructor, some as Func factories that are invoked while a form is
 * built. GetCurrent hands back the most recently created view model.
 */
using System;
using System.Reactive.Subjects;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoLoginForm;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.SecurIdLoginForm;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal class LoginViewModelFactory : ILoginViewModelFactory
    {
        /// <summary>
        /// This factory is passed on uninvoked to every form. The password, SecurId help and
        /// automation credentials factories are instead invoked here once per form build.
        /// </summary>
        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly Func<IPasswordService> _passwordServiceFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IProxySettingsService _proxySettingsService;
        /// <summary>
        /// Only the SecurId form gets this, together with the public feature flag manager.
        /// </summary>
        private readonly Func<ISecureIdHelpService> _securIdHelpServiceFactory;
        private readonly Func<IAutomationCredentialsProvider> _automationCredentialsProviderFactory;
        private readonly IToolbarApplicationResourceFinder _applicationResourceFinder;
        private readonly IDefaultBrowserService _defaultBrowserService;
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;
        private readonly IActionWithAnalyticFactory _actionWithAnalyticFactory;
        private readonly INortenoHelpFactory _nortenoHelpFactory;

        /// <summary>
        /// Only a Create that completes sets this; it is null before the first one, and an unknown
        /// login type leaves the previous value because the switch throws before the assignment.
        /// </summary>
        private ILoginViewModel _loginViewModel;
        
        /// <summary>
        /// Only stores dependencies; no factory is invoked until a form is built.
        /// </summary>
        public LoginViewModelFactory(
            Func<ISupportService> supportServiceFactory,
            Func<IPasswordService> passwordServiceFactory,
            IToolbarContext toolbarContext,
            IProxySettingsService proxySettingsService,
            Func<ISecureIdHelpService> securIdHelpServiceFactory,
            Func<IAutomationCredentialsProvider> automationCredentialsProviderFactory,
            IToolbarApplicationResourceFinder applicationResourceFinder,
            IDefaultBrowserService defaultBrowserService,
            IPublicFeatureFlagManager publicFeatureFlagManager,
            IActionWithAnalyticFactory actionWithAnalyticFactory,
            INortenoHelpFactory nortenoHelpFactory)
        {
            _supportServiceFactory = supportServiceFactory;
            _passwordServiceFactory = passwordServiceFactory;
            _toolbarContext = toolbarContext;
            _proxySettingsService = proxySettingsService;
            _securIdHelpServiceFactory = securIdHelpServiceFactory;
            _automationCredentialsProviderFactory = automationCredentialsProviderFactory;
            _applicationResourceFinder = applicationResourceFinder;
            _defaultBrowserService = defaultBrowserService;
            _publicFeatureFlagManager = publicFeatureFlagManager;
            _actionWithAnalyticFactory = actionWithAnalyticFactory;
            _nortenoHelpFactory = nortenoHelpFactory;
        }
        
        /// <inheritdoc />
        public ILoginViewModel Create(AuthSettings authSettings, LoginSettings loginSettings)
        {
            // A new subject per call means view models from separate Create calls never share
            // actions, and observers of an older one hear nothing from a newer one.
            var workflowActionsSubject = new Subject<WorkflowAction>();
            // The header's switch callback raises ChangeLoginType, which asks the workflow to
            // change the login type rather than finish login.
            var header = new LoginSwitchHeaderViewModel(loginSettings.LoginMode, loginSettings.LoginType,
                () => workflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.ChangeLoginType)), 
                authSettings.GetPrimaryApp());

            // The form must exist before LoginViewModel is built, because its constructor
            // registers Close with the form; if this throws, the header built above is dropped.
            var loginForm = CreateLoginFormViewModel(authSettings, loginSettings, workflowActionsSubject);
            // The same subject reaches the view model as WorkflowActions, so callers subscribe
            // there to hear the header's ChangeLoginType, Close's Cancel and whatever the form
            // pushes.
            _loginViewModel = new LoginViewModel(workflowActionsSubject, loginForm, header);
            return _loginViewModel;
        }

        /// <inheritdoc />
        public ILoginViewModel GetCurrent()
        {
            // Returns null until a Create has completed; nothing is built here.
            return _loginViewModel;
        }

        /// <summary>
        /// Forms receive the subject typed as IObserver, its write side only. The switch picks one
        /// concrete form per LoginType; for example, LoginType.Digipass yields a
        /// DigipassLoginFormViewModel, and any value with no case throws.
        /// </summary>
        private ILoginFormViewModel CreateLoginFormViewModel(AuthSettings authSettings, LoginSettings loginSettings, IObserver<WorkflowAction> workflowActionsSubject)
        {
            switch (loginSettings.LoginType)
            {
                case LoginType.Password:
                    // Each case calls _passwordServiceFactory and
                    // _automationCredentialsProviderFactory again, so what those factories return
                    // is fetched per form and not cached in this class.
                    return new PasswordLoginFormViewModel(_supportServiceFactory, _passwordServiceFactory(),
                        _toolbarContext, _proxySettingsService, _automationCredentialsProviderFactory(), _applicationResourceFinder, _defaultBrowserService, _actionWithAnalyticFactory, authSettings, loginSettings, workflowActionsSubject);
                case LoginType.SecurId:
                    return new SecureIdLoginFormViewModel(_supportServiceFactory, _passwordServiceFactory(),
                        _toolbarContext, _proxySettingsService, _securIdHelpServiceFactory(),
                        _automationCredentialsProviderFactory(), _applicationResourceFinder, _defaultBrowserService, _publicFeatureFlagManager, _actionWithAnalyticFactory, authSettings,
                        loginSettings, workflowActionsSubject);
                case LoginType.NorteNo:
                    // Norteno also takes the help factory, which is passed last.
                    return new NortenoLoginFormViewModel(_supportServiceFactory, _passwordServiceFactory(),
                        _toolbarContext, _proxySettingsService, _automationCredentialsProviderFactory(), _applicationResourceFinder, _defaultBrowserService, _actionWithAnalyticFactory, authSettings, 
                        loginSettings, workflowActionsSubject, _nortenoHelpFactory);
                case LoginType.Digipass:
                    return new DigipassLoginFormViewModel(_supportServiceFactory, _passwordServiceFactory(),
                        _toolbarContext, _proxySettingsService, _automationCredentialsProviderFactory(), _applicationResourceFinder, _defaultBrowserService, _actionWithAnalyticFactory, authSettings,
                        loginSettings, workflowActionsSubject);
                // For an unknown type ChangeLoginType is raised. It fires during Create, before the
                // subject is handed back, so only observers already subscribed would see it.
                default:
                    workflowActionsSubject.OnNext(new WorkflowAction(WorkflowActionType.ChangeLoginType));
                    // No form is built; the login type change goes to the caller as the exception
                    // a ChangeLoginType action turns into.
                    throw new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice);
            }
        }
    }
}
