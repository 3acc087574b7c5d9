/*
 * Keeps the dependencies that every login workflow shares and combines them in Create with the
 * per-call splash screen, login mode, auth settings and performance monitor. Each Create call
 * returns a new SplashScreenLoginWorkflow. Most dependencies are the same instances on every call,
 * but the registry service is resolved again and a fallback monitor may be built each time.
 */
using System;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.WinRegistry;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    /// <summary>
    /// Builds a SplashScreenLoginWorkflow from its shared dependencies together with the splash
    /// screen, login mode, settings and monitor passed to each Create call.
    /// </summary>
    internal class SplashScreenLoginFactory : ILoginWorkflowFactory
    {
        /// <summary>
        /// These factories are never called here; Create hands them unchanged to each new workflow.
        /// </summary>
        private readonly ILoginSelectionViewModelFactory _loginSelectionViewModelFactory;
        private readonly IWebLoginViewModelFactory _webLoginViewModelFactory;
        /// <summary>
        /// A Func, so the workflow can create a new error view model each time one is needed
        /// instead of sharing a single instance.
        /// </summary>
        private readonly Func<ILoginErrorViewModel> _webLoginErrorViewModelFactory;
        private readonly IBasicLoginControllerFactory _basicLoginControllerFactory;
        private readonly INativeFormAuthenticatorFactory _nativeFormAuthenticatorFactory;
        private readonly ILimitedLoginWorkflowFactory _limitedLoginWorkflowFactory;
        /// <summary>
        /// The required-authentication provider and the MIS client are single shared instances, so
        /// every workflow built by Create receives the same objects.
        /// </summary>
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly IMISPublicServiceClient _misPublicServiceClient;
        /// <summary>
        /// A Func, so the registry service is resolved on each Create call rather than once when
        /// this factory is built.
        /// </summary>
        private readonly Func<IWinRegistryService> _winRegistryServiceFactory;

        public SplashScreenLoginFactory(ILoginSelectionViewModelFactory loginSelectionViewModelFactory,
            IWebLoginViewModelFactory webLoginViewModelFactory,
            Func<ILoginErrorViewModel> webLoginErrorViewModelFactory,
            IBasicLoginControllerFactory basicLoginControllerFactory,
            INativeFormAuthenticatorFactory nativeFormAuthenticatorFactory,
            ILimitedLoginWorkflowFactory limitedLoginWorkflowFactory,
            Func<IWinRegistryService> winRegistryServiceFactory,
            IRequiredAuthenticationProvider requiredAuthenticationProvider,
            IMISPublicServiceClient misPublicServiceClient)
        {
            // The assignment order differs from the parameter order, but each of the nine fields
            // is set exactly once, so the order has no effect.
            _loginSelectionViewModelFactory = loginSelectionViewModelFactory;
            _webLoginViewModelFactory = webLoginViewModelFactory;
            _webLoginErrorViewModelFactory = webLoginErrorViewModelFactory;
            _basicLoginControllerFactory = basicLoginControllerFactory;
            _nativeFormAuthenticatorFactory = nativeFormAuthenticatorFactory;
            _winRegistryServiceFactory = winRegistryServiceFactory;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _misPublicServiceClient = misPublicServiceClient;
            _limitedLoginWorkflowFactory = limitedLoginWorkflowFactory;
        }

        /// <summary>
        /// The splash screen, login mode and auth settings are passed straight through without
        /// checks; only the performance monitor has a null fallback.
        /// </summary>
        public ILoginWorkflow Create(ISplashScreenWorkflow splashScreenWorkflow,
            LoginMode loginMode, AuthSettings authSettings,
            IPerformanceMonitor performanceMonitor)
        {
            // A null performanceMonitor is replaced by a new PerfMonitor, so the workflow always
            // receives a monitor. The registry factory is invoked here, once per Create, so two
            // workflows may get different registry service instances. Arguments are positional and
            // must follow the SplashScreenLoginWorkflow constructor order: the limited-login
            // factory comes before the registry service and monitor, and the login mode and
            // settings come last.
            return new SplashScreenLoginWorkflow(_loginSelectionViewModelFactory,
                _webLoginViewModelFactory,_webLoginErrorViewModelFactory
                , _basicLoginControllerFactory, _nativeFormAuthenticatorFactory
                , _limitedLoginWorkflowFactory, _winRegistryServiceFactory(), performanceMonitor ?? new PerfMonitor()
                , splashScreenWorkflow, _requiredAuthenticationProvider, _misPublicServiceClient, loginMode, authSettings);
        }
    }
}
