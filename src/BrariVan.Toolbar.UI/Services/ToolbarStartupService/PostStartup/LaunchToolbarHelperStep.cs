/*
 * Starts the app with key TBNG-STATISTICS in the background, through the ordered launch manager,
 * when the apps cache knows that key. Perform queues the work on the thread pool and returns at
 * once. Errors are logged under a fixed message and are not passed on to the caller.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	[ManualRegistration]
	internal class LaunchToolbarHelperStep: IPostStartupStep
	{
		private readonly IAppsCache _appsCache;
		private readonly ILaunchService _launchService;
		private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;

		public LaunchToolbarHelperStep(IAppsCache appsCache, ILaunchService launchService, IOrderedAppLaunchManager orderedAppLaunchManager)
		{
			_appsCache = appsCache;
			_launchService = launchService;
			_orderedAppLaunchManager = orderedAppLaunchManager;
		}

		public Task Perform(StartupContext startupContext)
		{
			TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () => await LaunchToolbarHelper()), Log,
				"Error during launching 'TBNG-STATISTICS'");
			return TaskHelper.CompletedTask;
		}

		private async Task LaunchToolbarHelper()
		{
			// A null result means the cache does not know the key, and the launch is skipped with
			// an info log.
			IToolbarApp checkerApp = _appsCache.GetAppOrNull("TBNG-STATISTICS");

			if (checkerApp == null)
			{
				Log.Info("Skipping launch 'TBNG-STATISTICS' because it was not found in user apps");
				return;
			}

			// The launch is registered with the ordered launch manager under the app key.
			// LaunchAppWithErrorHandling starts it with the AutoLaunch referrer.
			await _orderedAppLaunchManager.LaunchApp("TBNG-STATISTICS", () =>
			{
				Log.Info($"Auto launching of 'TBNG-STATISTICS' app");
				return _launchService.LaunchAppWithErrorHandling(checkerApp, new LaunchParameters(LaunchReferrer.AutoLaunch));
			});
		}

		private static readonly ILog Log = LogManager.GetLogger<LaunchToolbarHelperStep>();
	}
}
