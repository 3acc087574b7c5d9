/*
 * Authentication contract driven through a splash screen view model: PerformAuthentication returns
 * an ISession, either timed by a startup performance monitor or built from explicit AuthSettings;
 * PerformReauthentication signs in again as a named identity, and PerformUpgradeAuthentication
 * satisfies a RequiredAuthentication for given apps and accepts cancellation.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI;
using JetBrains.Annotations;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services
{
    public interface IToolbarAuthenticationService
    {
        Task PerformReauthentication(ISplashScreenWindowViewModel splashScreenWindowViewModel, string reauthenticateAs);

        Task<ISession> PerformAuthentication(ISplashScreenWindowViewModel splashScreenWindowViewModel, IPerformanceMonitor startupPerfMonitor);
        Task PerformUpgradeAuthentication(ISplashScreenWindowViewModel splashScreenViewModel, RequiredAuthentication requiredAuthentication, ILaunchable[] apps, CancellationToken cancellationToken);
        /// <summary>
        /// The monitor parameter may be null and defaults to null.
        /// </summary>
        Task<ISession> PerformAuthentication(ISplashScreenWindowViewModel splashScreenWindowViewModel, AuthSettings authSettings, [CanBeNull] IPerformanceMonitor performanceMonitor = null);
    }
}
