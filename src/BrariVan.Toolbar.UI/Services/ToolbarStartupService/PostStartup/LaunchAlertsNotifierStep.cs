/*
 * Schedules the Alerts Electron notifier launch on the thread pool without awaiting it, so Perform
 * hands back a completed task straight away. The background work asks the permission service
 * whether the notifier is enabled. Only if it is does the work queue the notifier in the ordered
 * launch manager under "ElectronNotifier". The queued callback starts the app through the launch
 * service with the Toolbar referrer. Errors from that background chain go to IgnoreAwait together
 * with this class's logger and message.
 */
using System.Threading.Tasks;

using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AlertsIntegration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	/// <summary>
	/// Launches Alerts Electron Notifier app when it is enabled for the user.
	/// </summary>
	[ManualRegistration]
	internal class LaunchAlertsNotifierStep : IPostStartupStep
	{
		private readonly ILaunchService _launchService;
		private readonly IAlertsPermissionService _alertsPermissionService;
		private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;
		private static readonly ILog Log = LogManager.GetLogger<LaunchAlertsNotifierStep>();

		public LaunchAlertsNotifierStep(
			ILaunchService launchService,
			IAlertsPermissionService alertsPermissionService,
			IOrderedAppLaunchManager orderedAppLaunchManager)
		{
			_launchService = launchService;
			_alertsPermissionService = alertsPermissionService;
			_orderedAppLaunchManager = orderedAppLaunchManager;
		}

		public Task Perform(StartupContext startupContext)
		{
			TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () => {
				await LaunchAlertNotifiers();
			}), Log,
			"Error during launching Alerts Notifier");

			return TaskHelper.CompletedTask;
		}

		private async Task LaunchAlertNotifiers()
		{
			var electronNotifierEnabled = await _alertsPermissionService.IsElectronNotifierEnabled();
			if (electronNotifierEnabled)
			{
				// LaunchElectronNotifier is passed here, not called; when it runs is left to the
				// ordered launch manager. Nothing is queued when the notifier is disabled.
				await _orderedAppLaunchManager.LaunchApp("ElectronNotifier", LaunchElectronNotifier);
			}
		}

		private async Task LaunchElectronNotifier()
		{
			Log.Info("Starting Alerts Electron notifier");
			await _launchService.LaunchApp("ElectronNotifier", new LaunchParameters(BrariVan.Toolbar.DataAccess.Analytic.LaunchReferrer.Toolbar));
		}
	}
}
