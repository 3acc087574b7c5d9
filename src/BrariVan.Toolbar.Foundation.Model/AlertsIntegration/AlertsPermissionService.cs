using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Foundation.Model.AlertsIntegration
{
    /// <summary>
    /// The alerts notifier may run when the user's apps include it, or when the toolbar was
    /// started with EnableElectronNotifier.
    /// </summary>
    [ManualRegistration]
    internal sealed class AlertsPermissionService : IAlertsPermissionService
    {
        private readonly IAppsCache _appsCache;
        private readonly ICommandLineArguments _commandLineArguments;

        public AlertsPermissionService(IAppsCache appsCache, ICommandLineArguments commandLineArguments)
        {
            _appsCache = appsCache;
            _commandLineArguments = commandLineArguments;
        }

        public async Task<bool> IsElectronNotifierEnabled()
        {
            if (_commandLineArguments.EnableElectronNotifier)
                return true;

            await _appsCache.Initialized;
            return _appsCache.AllApps.Any(app => app.AppKey == WellKnownAppKeys.AlertsNotifierElectronAppKey);
        }
    }
}
