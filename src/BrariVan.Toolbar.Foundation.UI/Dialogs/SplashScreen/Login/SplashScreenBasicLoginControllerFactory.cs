/*
 * Builds SplashScreenBasicLoginController instances. It keeps the view-model factories and the
 * main-thread scheduler it receives at construction and reuses them for every controller. The
 * splash-screen workflow, limited-login workflow, performance monitor and settings are supplied on
 * each Create call instead. Each controller therefore gets its own login and new-PIN view models
 * while sharing these long-lived dependencies.
 */
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    /// <summary>
    /// Holds only the dependencies shared by all controllers; per-login values never become fields.
    /// </summary>
    internal class SplashScreenBasicLoginControllerFactory : IBasicLoginControllerFactory
    {
        private readonly ILoginViewModelFactory _loginViewModelFactory;
        private readonly INextTokenViewModelFactory _nextTokenViewModelFactory;
        private readonly INewPinViewModelFactory _newPinViewModelFactory;
        private readonly IPasswordExpiringViewModelFactory _passwordExpiringViewModelFactory;
        private readonly ISetSecurityQuestionsViewModelFactory _setSecurityQuestionsViewModelFactory;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;
        private readonly IMainThreadScheduler _mainThreadScheduler;

        public SplashScreenBasicLoginControllerFactory(ILoginViewModelFactory loginViewModelFactory
            , INextTokenViewModelFactory nextTokenViewModelFactory, INewPinViewModelFactory newPinViewModelFactory,
            IPasswordExpiringViewModelFactory passwordExpiringViewModelFactory
            , ISetSecurityQuestionsViewModelFactory setSecurityQuestionsViewModelFactory
            , ISplashScreenProgressViewModelFactory progressViewModelFactory,
            IMainThreadScheduler mainThreadScheduler)
        {
            _loginViewModelFactory = loginViewModelFactory;
            _nextTokenViewModelFactory = nextTokenViewModelFactory;
            _newPinViewModelFactory = newPinViewModelFactory;
            _passwordExpiringViewModelFactory = passwordExpiringViewModelFactory;
            _setSecurityQuestionsViewModelFactory = setSecurityQuestionsViewModelFactory;
            _progressViewModelFactory = progressViewModelFactory;
            _mainThreadScheduler = mainThreadScheduler;
        }

        /// <summary>
        /// Each call returns a new controller. Two calls with the same arguments still yield
        /// separate login and new-PIN view models and separate limited-login completion sources.
        /// </summary>
        public IBasicLoginController Create(ISplashScreenWorkflow splashScreenWorkflow, ILimitedLoginWorkflow limitedLoginWorkflow,
            IPerformanceMonitor performanceMonitor, AuthSettings authSettings,
            LoginSettings loginSettings)
        {
            // The arguments are passed in the order the controller's constructor declares. The
            // factories go first, followed by the scheduler, the monitor and the two settings
            // objects.
            return new SplashScreenBasicLoginController(splashScreenWorkflow, limitedLoginWorkflow, _loginViewModelFactory, _nextTokenViewModelFactory, _newPinViewModelFactory,
                _passwordExpiringViewModelFactory, _setSecurityQuestionsViewModelFactory, _progressViewModelFactory, _mainThreadScheduler, performanceMonitor,
                authSettings, loginSettings);
        }
    }
}
