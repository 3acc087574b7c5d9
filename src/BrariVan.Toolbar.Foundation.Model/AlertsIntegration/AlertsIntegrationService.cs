using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;

namespace BrariVan.Toolbar.Foundation.Model.AlertsIntegration
{
    /// <summary>
    /// The toolbar's view of the alerts notifier app. It is loading from its launching event until
    /// it is launched, cancelled, failed or closed; showing all alerts launches it, which brings
    /// the running notifier forward. The unread count is served by the notifier's alerts interop
    /// service, whose generated client is out of the build, so that stream stays silent here.
    /// </summary>
    [ManualRegistration]
    internal sealed class AlertsIntegrationService : IAlertsIntegrationService
    {
        public AlertsIntegrationService(
            IAlertsPermissionService alertsPermissionService,
            IAppLaunchEventProvider appLaunchEventProvider,
            Lazy<ILaunchService> launchService)
        {
            ElectronNotifier = new ElectronNotifierApplication(alertsPermissionService, appLaunchEventProvider, launchService);
        }

        public IAlertsApplication ElectronNotifier { get; }

        private sealed class ElectronNotifierApplication : IAlertsApplication
        {
            private readonly IAlertsPermissionService _alertsPermissionService;
            private readonly Lazy<ILaunchService> _launchService;

            public ElectronNotifierApplication(
                IAlertsPermissionService alertsPermissionService,
                IAppLaunchEventProvider appLaunchEventProvider,
                Lazy<ILaunchService> launchService)
            {
                _alertsPermissionService = alertsPermissionService;
                _launchService = launchService;

                LoadingSignal = appLaunchEventProvider.LaunchingEvents.Select(m => (IAppStatusChangedEventMessage)m)
                    .Merge(appLaunchEventProvider.LaunchedEvents)
                    .Merge(appLaunchEventProvider.LaunchCancelledEvents)
                    .Merge(appLaunchEventProvider.LaunchFailedEvents)
                    .Merge(appLaunchEventProvider.AppClosedEvents)
                    .Where(message => message.LaunchMessage?.AppKey == ApplicationName)
                    .Select(message => message is LaunchingEventMessage)
                    .DistinctUntilChanged();
            }

            public string ApplicationName => WellKnownAppKeys.AlertsNotifierElectronAppKey;

            public IObservable<bool> LoadingSignal { get; }

            public IObservable<int> UnreadAlertsCount { get; } = Observable.Never<int>();

            public Task<bool> IsIntegrationEnabled()
            {
                return _alertsPermissionService.IsElectronNotifierEnabled();
            }

            public async Task ShowAllAlerts()
            {
                await _launchService.Value.LaunchApp(ApplicationName, new LaunchParameters(DataAccess.Analytic.LaunchReferrer.Toolbar));
            }
        }
    }
}
