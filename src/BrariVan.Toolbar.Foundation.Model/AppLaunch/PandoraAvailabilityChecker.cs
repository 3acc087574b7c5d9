/*
 * Decides whether Pandora serves as the main UI by combining a configured choice with an
 * availability check. The choice comes first from a command-line override and otherwise from a
 * feature flag that defaults to false. Availability requires Pandora not to be disabled on the
 * command line and its key to be present in the apps cache. When Pandora is chosen but
 * unavailable, a warning is logged and the default UI is used instead.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System.Threading.Tasks;

	using BrariVan.Toolbar.Applications.Contracts.MyApps;
	using BrariVan.Toolbar.DataAccess.FeatureFlags;
	using BrariVan.Toolbar.Foundation.Configuration;
	using BrariVan.Toolbar.Foundation.Configuration.AppLaunch;

	using global::Common.Logging;

	[ManualRegistrationAttribute]
	public class PandoraAvailabilityChecker : IPandoraAvailabilityChecker
	{
		private static readonly ILog Log = LogManager.GetLogger<PandoraAvailabilityChecker>();

		private readonly IFeatureFlagManager _featureFlagManager;
		private readonly ICommandLineArguments _commandLineArguments;
		private readonly IAppsCache _appsCache;

		public PandoraAvailabilityChecker(IFeatureFlagManager featureFlagManager, ICommandLineArguments commandLineArguments, IAppsCache appsCache)
		{
			_featureFlagManager = featureFlagManager;
			_commandLineArguments = commandLineArguments;
			_appsCache = appsCache;
		}

		public async Task<bool> UsePandoraAsMainUi()
		{
			// Both checks are awaited even when the first returns false, so availability,
			// including the wait on the apps cache, is checked in every case.
			bool usePandoraAsMainUi = await IsPandoraConfiguredAsMainUi();
			bool isPandoraAvailable = await IsPandoraAvailable();

			if (usePandoraAsMainUi && !isPandoraAvailable)
			{
				Log.Warn("Pandora configured as MainUI but PandoraApp is not available for current user. Using default UI instead");
				usePandoraAsMainUi = false;
			}

			return usePandoraAsMainUi;
		}

		private async Task<bool> IsPandoraConfiguredAsMainUi()
		{
			MainUiType? forceMainUiTypeOverride = _commandLineArguments.ForceMainUiTypeOverride;
			if (forceMainUiTypeOverride != null)
			{
				// An override value other than these two falls through to the feature flag.
				switch (forceMainUiTypeOverride.Value)
				{
					case MainUiType.Toolbar:
						Log.Info("ToolbarUi forced by command line argument");
						return false;
					case MainUiType.Pandora:
						Log.Info("PandoraUi forced by command line argument");
						return true;
				}
			}

			bool pandoraUiEnabled = await _featureFlagManager.GetFlagValueAsync("toolbar.ui.use_pandora_as_main_ui", false);
			if (pandoraUiEnabled) Log.Info("PandoraUi specified by feature flag toolbar.ui.use_pandora_as_main_ui");

			return pandoraUiEnabled;
		}

		public async Task<bool> IsPandoraAvailable()
		{
			if (_commandLineArguments.DisablePandora) return false;

			// Waits until the apps cache reports it is initialized before looking up the key.
			await _appsCache.Initialized;
			return _appsCache.GetAppOrNull("Pandora") != null;
		}
	}
}
