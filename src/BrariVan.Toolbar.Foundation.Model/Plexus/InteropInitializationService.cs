/*
 * Decides at startup whether to start the Plexus Interop broker, then starts it with a bounded
 * wait. Initialize runs its checks in order (command-line flag, a broker app in the apps cache, an
 * installed broker package or an interop-enabled non-embedded app, then stored preferences), and
 * each failing check returns without launching. Otherwise it sets the timeout multiplier
 * environment variable and starts InitializePlexusBrokerSafe, which runs LoadMetadataSafe before
 * the broker launch. It then waits up to the configured number of seconds. A metadata failure, a
 * launch failure or an expired wait each turn on safe mode through the toolbar context writer
 * instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;
using Plexus;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
	internal sealed class InteropInitializationService : IInteropInitializationService
	{
		private static readonly ILog Log = LogManager.GetLogger<InteropInitializationService>();

		/// <summary>
		/// Key for reading InteropPreferences, with InteropPreferences.Default passed in as the
		/// fallback value.
		/// </summary>
		private const string InteropPreferencesKey = "Toolbar/Interop";

		private readonly ICommandLineArguments _commandLineArguments;
		private readonly IInteropBrokerLauncher _interopBrokerLauncher;
		private readonly IInteropConfigurationLoader _interopConfigurationLoader;
		private readonly IToolbarContextWriter _toolbarContextWriter;
		private readonly IAppsCache _appsCache;
		private readonly IPreferencesManager _preferencesManager;
		private readonly ITimedTaskFactory _timedTaskFactory;
		private readonly IInstalledPackagesRegistry _installedPackagesRegistry;

		public InteropInitializationService(
			ICommandLineArguments commandLineArguments, IInteropBrokerLauncher interopBrokerLauncher,
			IInteropConfigurationLoader interopConfigurationLoader, IToolbarContextWriter toolbarContextWriter,
			IAppsCache appsCache, IPreferencesManager preferencesManager, ITimedTaskFactory timedTaskFactory,
			IInstalledPackagesRegistry installedPackagesRegistry)
		{
			_commandLineArguments = commandLineArguments;
			_interopBrokerLauncher = interopBrokerLauncher;
			_interopConfigurationLoader = interopConfigurationLoader;
			_toolbarContextWriter = toolbarContextWriter;
			_appsCache = appsCache;
			_preferencesManager = preferencesManager;
			_timedTaskFactory = timedTaskFactory;
			_installedPackagesRegistry = installedPackagesRegistry;
		}

		/// <summary>
		/// The returned task completes on any skip, when the launch ends, or when the timeout
		/// expires, whichever comes first; with a timeout of zero or less it completes as soon as
		/// the launch has been started.
		/// </summary>
		public async Task Initialize(IProgress<IProgressStatus> progress)
		{
			if (_commandLineArguments.DisablePlexusInterop)
			{
				Log.InfoFormat("Skipping Plexus Interop initialization because flag {0} is provided", "DisablePlexusInterop");
				return;
			}

			// The broker is looked up by the fixed app id "PlexusBroker", and the log reads a null
			// result as missing launch permission.
			var brokerApp = _appsCache.GetAppOrNull("PlexusBroker");
			if (brokerApp == null)
			{
				Log.InfoFormat("Skipping Plexus Interop initialization because the current user has no launch permission for {0}", "PlexusBroker");
				return;
			}
			// Installation is checked against the cached broker app's key, default location and
			// version.
			if (!_installedPackagesRegistry.IsPackageInstalled(brokerApp.AppKey, brokerApp.DefaultLocationName, brokerApp.Version))
			{
				// With the broker not installed, it is started only if some non-embedded app has
				// Plexus Interop enabled; when the broker is installed, this check is skipped.
				if (!_appsCache.AllApps.Any(x => x.InteropDetails.PlexusInteropEnabled && x.IsEmbeddedApp == false))
				{
					Log.Info("Skipping Plexus Interop initialization because user has no permissions for apps with enabled Plexus Interop and broker is not installed yet");
					return;
				}
			}
			// ConfigureAwait(false) lets the remaining steps run on a thread-pool thread, so
			// nothing after this point relies on the caller's context.
			var preferences = await _preferencesManager
				.GetValueAsync(InteropPreferencesKey, InteropPreferences.Default)
				.ConfigureAwait(false);
			// The doubled braces print as literal braces around ToString output, for example
			// "{DisablePlexusInterop: False, PlexusInteropInitializationTimeoutSec: 900,
			// PlexusInteropTimeoutMultiplier: 1}".
			Log.InfoFormat("Plexus Interop preferences: {{{0}}}", preferences);

			// This check runs only after the command-line flag has been checked, so either setting
			// can disable interop.
			if (preferences.DisablePlexusInterop)
			{
				Log.InfoFormat("Skipping Plexus Interop initialization because it is disabled in user preferences");
				return;
			}
			
			// Values at or below 0.001, including zero and negatives, leave the environment
			// variable unset, so the default multiplier applies. Invariant culture keeps a dot as
			// the decimal separator, so 1.5 is written as "1.5".
			if(preferences.PlexusInteropTimeoutMultiplier > 0.001)
				Environment.SetEnvironmentVariable("PLEXUS_TIMEOUT_MULTIPLIER", preferences.PlexusInteropTimeoutMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture));

			// The launch starts before the timeout check; if the timeout expires, the launch keeps
			// running in the background and only safe mode is signalled.
			var launchTask = InitializePlexusBrokerSafe(progress);

			// A timeout of zero or less means nothing waits for the launch at all.
			if (preferences.PlexusInteropInitializationTimeoutSec > 0)
			{
				// With the default of 900 seconds the wait lasts up to 15 minutes; a launch that
				// finishes in 40 seconds returns true and safe mode stays off.
				if (!await _timedTaskFactory.TimeoutAfter(
						launchTask,
						TimeSpan.FromSeconds(preferences.PlexusInteropInitializationTimeoutSec))
					.ConfigureAwait(false))
				{
					Log.WarnFormat("SAFE MODE: Failed to initialize Plexus Interop within the given timeout {0} seconds. Continue initialization in background...", 
						preferences.PlexusInteropInitializationTimeoutSec);

					// A launch that later fails in the background also calls this, so safe mode
					// can be signalled more than once.
					_toolbarContextWriter.NotifyToolbarSafeModeOn();
				}
			}
			else
			{
				Log.Info("Skipping waiting for Plexus Interop initialization, because initialization timeout set to 0 in preferences and broker is not installed yet");
			}
		}
			
		private async Task InitializePlexusBrokerSafe(IProgress<IProgressStatus> progress)
		{
			// Metadata failures are logged and turn on safe mode, but the broker launch is still
			// attempted afterwards.
			await LoadMetadataSafe().ConfigureAwait(false);

			try
			{
				Log.Debug("Updating and initializing Plexus Interop Broker");
				// The stopwatch covers only the broker launch, not the metadata load before it.
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				await _interopBrokerLauncher.Launch(progress).ConfigureAwait(false);
				stopwatch.Stop();
				Log.InfoFormat("Plexus Interop Broker updated and initialized in {0} seconds", stopwatch.Elapsed.TotalSeconds);
			}
			catch (Exception ex)
			{
				// All exceptions from Launch are caught here, so the task awaited by the timeout
				// completes normally instead of faulting.
				Log.Error("SAFE MODE: Failed to initialize Plexus Interop", ex);
				_toolbarContextWriter.NotifyToolbarSafeModeOn();
			}
		}

		private async Task LoadMetadataSafe()
		{
			try
			{
				// With local metadata requested, the loader is never initialized and safe mode is
				// not signalled.
				if (_commandLineArguments.UseLocalPlexusMetadata)
				{
					Log.InfoFormat("Skipping configuration loader initialization because command-line argument '{0}' provided", "UseLocalPlexusMetadata");
					return;
				}

				Log.Info("Initializing Interop configuration loader");
				await _interopConfigurationLoader.Initialize().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// A loader failure is logged at warn level while a launch failure is logged as an
				// error, and both signal safe mode.
				Log.Warn("SAFE MODE: Failed to initialize Plexus Interop configuration loader", ex);
				_toolbarContextWriter.NotifyToolbarSafeModeOn();
			}
		}
	}

	/// <summary>
	/// Stored user preferences under "Toolbar/Interop". Missing or null JSON values fall back to
	/// 900 seconds and a multiplier of 1.
	/// </summary>
	internal sealed class InteropPreferences
	{
		private const int DefaultPlexusBrokerInitializationTimeoutSec = 900;
		private const double DefaultPlexusInteropTimeoutMultiplier = 1;

		[JsonConstructor]
		public InteropPreferences(
			bool disablePlexusInterop = false,
			int? plexusInteropInitializationTimeoutSec = DefaultPlexusBrokerInitializationTimeoutSec,
			double? plexusInteropTimeoutMultiplier = DefaultPlexusInteropTimeoutMultiplier
			)
		{
			DisablePlexusInterop = disablePlexusInterop;
			// Example: a stored null gives 900, while a stored 0 stays 0 and makes Initialize skip
			// waiting entirely.
			PlexusInteropInitializationTimeoutSec = plexusInteropInitializationTimeoutSec ?? DefaultPlexusBrokerInitializationTimeoutSec;
			// Example: a stored null gives 1, while a stored 0 stays 0 and then fails the 0.001
			// check in Initialize, so the environment variable is left unset.
			PlexusInteropTimeoutMultiplier = plexusInteropTimeoutMultiplier ?? DefaultPlexusInteropTimeoutMultiplier;
		}

		public bool DisablePlexusInterop { get; }
		public int PlexusInteropInitializationTimeoutSec { get; }
		public double PlexusInteropTimeoutMultiplier { get; }

		/// <summary>
		/// Fallback passed to GetValueAsync, built with the same values the constructor defaults
		/// to.
		/// </summary>
		public static readonly InteropPreferences Default = new InteropPreferences(disablePlexusInterop: false,
			plexusInteropInitializationTimeoutSec: DefaultPlexusBrokerInitializationTimeoutSec, plexusInteropTimeoutMultiplier: DefaultPlexusInteropTimeoutMultiplier);

		/// <summary>
		/// Formats the preferences for the log line in Initialize.
		/// </summary>
		public override string ToString() =>
			$"{nameof(DisablePlexusInterop)}: {DisablePlexusInterop}, " +
			$"{nameof(PlexusInteropInitializationTimeoutSec)}: {PlexusInteropInitializationTimeoutSec}, " +
			$"{nameof(PlexusInteropTimeoutMultiplier)}: {PlexusInteropTimeoutMultiplier}";
	}
}
