/*
 * Both overloads throw NotSupportedException when called, so any attempt to upgrade authentication
 * fails synchronously, before any task is returned. The cancellation token, reason, progress
 * tracker and apps are all ignored.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Lite.Services.Authentication;

internal class LiteUpgradeAuthenticationService : IUpgradeAuthenticationService
{
    public Task UpgradeAuthentication(
        System.Threading.CancellationToken cancellationToken,
        AuthenticationReason reason,
        params ILaunchable[] apps
    )
    {
        throw new System.NotSupportedException(
            "Upgrading authentication is not supported in Ng-Lite"
        );
    }

    public Task UpgradeAuthentication(
        System.Threading.CancellationToken cancellationToken,
        AuthenticationReason reason,
        ISplashScreenProgressTracker progressTracker,
        params ILaunchable[] apps
    )
    {
        throw new System.NotSupportedException(
            "Upgrading authentication is not supported in Ng-Lite"
        );
    }
}
