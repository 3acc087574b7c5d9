/*
 * Upgrades authentication for a stated reason on behalf of launchable apps passed as params, so
 * callers may list none, one or many. One overload also takes a splash-screen progress tracker.
 */
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface IUpgradeAuthenticationService
    {
        Task UpgradeAuthentication(CancellationToken cancellationToken, AuthenticationReason reason, params ILaunchable[] apps);
        Task UpgradeAuthentication(CancellationToken cancellationToken, AuthenticationReason reason, ISplashScreenProgressTracker progressTracker, params ILaunchable[] apps);
    }
}
