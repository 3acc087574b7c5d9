/*
 * On Initialize, subscribes to the package-repair-failed event. For each failure it registers an
 * operation that asks the user whether to launch anyway. The operation returns true when the user
 * picks that option and false for any other answer.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Events;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.AppLaunch
{
    /// <summary>
    /// When a broken package could not be repaired, lets the user launch it anyway or cancel the
    /// launch.
    /// </summary>
    internal sealed class ApplicationPackageLaunchErrorHandler : IToolbarApplicationService
    {
        private readonly IPackageRepairFailedEvent _packageRepairFailedEvent;
        private readonly IUserMessageService _userMessageService;
        private readonly IAppsCache _appsCache;

        public ApplicationPackageLaunchErrorHandler(IPackageRepairFailedEvent packageRepairFailedEvent,
            IUserMessageService userMessageService,
            IAppsCache appsCache)
        {
            _packageRepairFailedEvent = packageRepairFailedEvent;
            _userMessageService = userMessageService;
            _appsCache = appsCache;
        }

        public Task Initialize()
        {
            // Each call adds another handler and nothing removes it, so running Initialize twice
            // would queue two prompts per failure.
            _packageRepairFailedEvent.OnPackageRepairFailed += (package, registerOperation) =>
                registerOperation(() => AskToLaunchAnyway(package));
            return Task.FromResult(0);
        }

        private async Task<bool> AskToLaunchAnyway(PackageIdentifier package)
        {
            // Falls back to the app key when the app is not in the cache or has no display name.
            var appName = _appsCache.GetAppOrNull(package.AppKey)?.DisplayName ?? package.AppKey;
            // "Try to Launch Anyway" is the primary button.
            return await _userMessageService.Show(UserMessageType.PackageAutoRepairFailed, appName).ConfigureAwait(false)
                   == PopupResult.PrimaryButton;
        }
    }
}
