/*
 * Decides whether the Pandora app serves as the ribbon window and publishes the outcome to the
 * workspace manager as Available or Unavailable. When Pandora is not the main UI, Perform sets
 * Unavailable at once. Otherwise it hands the launch attempt to a thread-pool task that it does
 * not await, giving IgnoreAwait this class's logger and an error message. That task checks two
 * feature flags and user availability, queues Pandora through the ordered launch manager,
 * optionally waits for initialization and then sets the status.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

using Common.Logging;

using RibbonWindowAvailabilityStatus = GarlaTro.Magneto.RemoteTabs.Contracts.RibbonWindowAvailabilityStatus;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{

	internal class InitializePandoraRibbonStep : IPostStartupStep
	{
		private static readonly ILog Log = LogManager.GetLogger<InitializePandoraRibbonStep>();

		private readonly IPandoraLauncher _pandoraLauncher;
		private readonly IPandoraAvailabilityChecker _pandoraAvailabilityChecker;
		private readonly IWorkspaceManager _workspaceManager;
		private readonly IFeatureFlagManager _featureFlagManager;
		private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;

		public InitializePandoraRibbonStep(IPandoraLauncher pandoraLauncher,
			IWorkspaceManager workspaceManager,
			IFeatureFlagManager featureFlagManager,
			IOrderedAppLaunchManager orderedAppLaunchManager, IPandoraAvailabilityChecker pandoraAvailabilityChecker)
		{
			_pandoraLauncher = pandoraLauncher;
			_workspaceManager = workspaceManager;
			_featureFlagManager = featureFlagManager;
			_orderedAppLaunchManager = orderedAppLaunchManager;
			_pandoraAvailabilityChecker = pandoraAvailabilityChecker;
		}

		public async Task Perform(StartupContext startupContext)
		{
			// If Pandora is not the main UI, the status is set to Unavailable right away, so the
			// workspace manager is never left without a status.
			if (!await _pandoraAvailabilityChecker.UsePandoraAsMainUi())
			{
				_workspaceManager.SetRibbonWindowAvailabilityStatus(RibbonWindowAvailabilityStatus.Unavailable);
				return;
			}

			// Perform returns without waiting here, so later steps may run while the ribbon status
			// is still unset; it is set only when TryLaunchPandora completes.
			TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
				{
					var ribbonWindowAvailabilityStatus = await TryLaunchPandora();
					_workspaceManager.SetRibbonWindowAvailabilityStatus(ribbonWindowAvailabilityStatus);
				}), Log,
				"Error during checking Pandora for state");
		}

		/// <summary>
		/// The result is Unavailable when the flag is off or Pandora is not available for the user,
		/// Available when it starts successfully, and Unavailable when starting fails.
		/// </summary>
		private async Task<RibbonWindowAvailabilityStatus> TryLaunchPandora()
		{
			// This flag defaults to false, so unless the flag service returns true the ribbon
			// stays Unavailable and availability is never checked.
			var usePandoraAsRibbonServiceFlag =
				await _featureFlagManager.GetFlagValueAsync("toolbar.ribbon.use_pandora_as_ribbon_service", false);
			if (!usePandoraAsRibbonServiceFlag)
			{
				Log.Info("Pandora will not be used as ribbon because of feature flag");
				return RibbonWindowAvailabilityStatus.Unavailable;
			}

			var pandoraAvailable = await _pandoraAvailabilityChecker.IsPandoraAvailable();
			if (!pandoraAvailable)
			{
				Log.Info("Pandora is not available for user");
				return RibbonWindowAvailabilityStatus.Unavailable;
			}

			return await StartAndWaitPandora() ? RibbonWindowAvailabilityStatus.Available : RibbonWindowAvailabilityStatus.Unavailable;
		}

		/// <summary>
		/// Returns true once Pandora is launched and, unless a flag skips the wait, initialized. An
		/// exception from the queue, the launcher, the flag read or the wait is logged as a warning
		/// and becomes false, which the caller maps to Unavailable.
		/// </summary>
		private async Task<bool> StartAndWaitPandora()
		{
			try
			{
				Log.Info("Adding Pandora to launch queue in post-startup step");
				// The lambda is what the ordered launch manager calls to start Pandora under the
				// queue name "Pandora"; it is handed over here, not invoked.
				await _orderedAppLaunchManager.LaunchApp("Pandora", () =>
				{
					Log.Info("Starting Pandora from launch queue");
					return _pandoraLauncher.LaunchPandora();
				});

				// With this flag on, true is returned straight after the launch call, so Available
				// can mean Pandora was started but has not finished initializing.
				var ignorePandoraInitializationFlag =
					await _featureFlagManager.GetFlagValueAsync("toolbar.ribbon.ignore_pandora_initialization", false);
				if (ignorePandoraInitializationFlag)
				{
					Log.Info("toolbar.ribbon.ignore_pandora_initialization feature flag is enabled. Skipping waiting for pandora initialization");
					return true;
				}

				// If this wait throws, the catch below turns it into false.
				await _pandoraLauncher.WaitTillPandoraInitialized();
				
				Log.Info("Pandora has initialized successfully. Returning Available status for ribbon service");
				return true;
			}
			catch (Exception ex)
			{
				Log.Warn("Error during launching and checking connection with Pandora", ex);
				return false;
			}
		}		
	}
}
