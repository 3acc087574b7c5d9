/*
 * Runs a separate IPC checker executable during post-startup and reports its results as one
 * analytics event. Perform first reads a feature flag that defaults to on, then checks that the
 * executable sits in the program's execution directory; if either check fails it logs and returns
 * without running anything. It then launches the checks host with a fresh parameter object and
 * passes ComponentCheckFilter, so each component check is gated by its own flag. The returned
 * status/message pairs are mapped by position onto fixed field names and sent as a single event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.IpcChecker;
using BrariVan.Toolbar.IpcChecker.IpcChecks;

using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	internal class CheckIpcStep : IPostStartupStep
	{
		private static readonly ILog Log = LogManager.GetLogger<CheckIpcStep>();
		
		private const string IpcCheckerExeFileName = "IpcChecker.exe";
		private readonly IIpcChecksHostLauncher _ipcChecksHostLauncher;
		private readonly IHostIpcCheckersFactory _ipcCheckersFactory;
		private readonly IFeatureFlagManager _featureFlagManager;
		private readonly IBespokeMISServiceClient _bespokeMISServiceClient;
		private readonly IPathService _pathService;
		private readonly IFileSystem _fileSystem;

		/// <summary>
		/// Result i is stored under entry i, so the launcher's result order must match this order
		/// and at most four results are expected.
		/// </summary>
		private readonly string[] _misEventFieldNames = new string[] { "searchQuery", "systemLocale", "cpuSpec", "osVersion" };

		public CheckIpcStep(IIpcChecksHostLauncher ipcChecksHostLauncher, IHostIpcCheckersFactory ipcCheckersFactory,
			IFeatureFlagManager featureFlagManager, IBespokeMISServiceClient bespokeMISServiceClient, IPathService pathService,
			IFileSystem fileSystem)
		{
			_ipcChecksHostLauncher = ipcChecksHostLauncher;
			_ipcCheckersFactory = ipcCheckersFactory;
			_featureFlagManager = featureFlagManager;
			_bespokeMISServiceClient = bespokeMISServiceClient;
			_pathService = pathService;
			_fileSystem = fileSystem;
		}

		public async Task Perform(StartupContext startupContext)
		{
			var ipcChecksEnabled = await _featureFlagManager.GetFlagValueAsync("toolbar.ipc_checks.perform_ipc_checks", true);
			if (!ipcChecksEnabled)
			{
				Log.Info($"Feature \"perform_ipc_checks\" is disabled via feature flag");
				return;
			}
			var toolbarLocationDirectory = _pathService.GetExecutionDirectoryPath();
			var exePath = _pathService.Combine(toolbarLocationDirectory, IpcCheckerExeFileName);
			if (!_fileSystem.FileExists(exePath))
			{
				Log.Error(exePath + " executable file is missing. Will skip ipc checks");
				return;
			}

			var communicationParams = new CheckIpcParams();
			// The same communicationParams instance goes to both the launcher and the factory
			// callback, so the host and the checker it creates share one parameter set.
			var ipcChecksResult = await _ipcChecksHostLauncher.Launch(exePath, communicationParams,
				() => _ipcCheckersFactory.CreateHostIpcChecker(communicationParams, ComponentCheckFilter));

			RegisterMisEventIpcChecks(ipcChecksResult);
		}

		private void RegisterMisEventIpcChecks(Tuple<string, string>[] ipcChecksResult)
		{
			var eventParams = new Dictionary<string, string>();
			for (var i = 0; i < ipcChecksResult.Length; i++)
			{
				var (status, message) = ipcChecksResult[i];
				// Each value reads "status: message"; for example, a result ("OK", "done") at
				// index 0 becomes searchQuery = "OK: done".
				eventParams[_misEventFieldNames[i]] = $"{status}: {message}";
			}

			_bespokeMISServiceClient.RegisterEvent("TBNG", "ipc-checks", eventParams);
		}

		/// <summary>
		/// For a component named X this reads the flag toolbar.ipc_checks.X, which defaults to
		/// true, so a component is checked unless its flag turns it off.
		/// </summary>
		private Task<bool> ComponentCheckFilter(string componentName)
		{
			return _featureFlagManager.GetFlagValueAsync($"toolbar.ipc_checks.{componentName}", true);
		}
	}
}
