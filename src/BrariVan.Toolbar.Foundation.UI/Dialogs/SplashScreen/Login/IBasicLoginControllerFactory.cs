/*
 * Internal factory for a basic login controller. It wires together the splash screen workflow, a
 * limited-login workflow, a performance monitor, and both auth and login settings.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    internal interface IBasicLoginControllerFactory
    {
        IBasicLoginController Create(ISplashScreenWorkflow splashScreenWorkflow, ILimitedLoginWorkflow limitedLoginWorkflow, IPerformanceMonitor performanceMonitor, AuthSettings authSettings, LoginSettings loginSettings);
    }
}
