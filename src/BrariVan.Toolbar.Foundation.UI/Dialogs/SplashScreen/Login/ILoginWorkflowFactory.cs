/*
 * Builds the login workflow for one splash screen session from the login mode and auth settings.
 */
using JetBrains.Annotations;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SingleInstance;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public interface ILoginWorkflowFactory
    {
        /// <summary>
        /// performanceMonitor is optional and defaults to null, so implementations must work
        /// without one. loginMode chooses between Primary and Secondary.
        /// </summary>
        ILoginWorkflow Create(ISplashScreenWorkflow splashScreenWorkflow, LoginMode loginMode, AuthSettings authSettings, IPerformanceMonitor performanceMonitor = null);
    }
}
