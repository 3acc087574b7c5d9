/*
 * Collects log folders of the toolbar and its apps into one archive produced by an
 * ILogArchiveBuilder. Each public method chooses one or more gathering delegates and passes them
 * to a BuildLogArchive overload. That overload runs on the thread pool, takes a single builder
 * from the factory, lets the delegates register directories on it in order, then calls Build and
 * disposes the builder. Delegates may first write a files.txt listing, which is bounded by a
 * ten-second timeout. GatherAppsLogs records a failure reason for each app instead of abandoning
 * the whole archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
	internal class LogGatheringService : ILogGatheringService
	{
		private static readonly ILog Log = LogManager.GetLogger<LogGatheringService>();

		private readonly IFileSystem _fileSystem;
		private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

		private readonly IAppsCache _appsCache;
		/// <summary>
		/// Invoked once per BuildLogArchive call; the builder it returns is disposed when that call
		/// has finished building.
		/// </summary>
		private readonly Func<ILogArchiveBuilder> _logArchiveBuilderFactory;

		private readonly IDirectoryListingService _directoryListingService;

		/// <summary>
		/// ILogArchiveBuilder should not be Transient, since we need only on instance of Archive per session.
		/// We expect that Model layer should assure this by using container of the corresponding scope
		/// </summary>
		/// <param name="toolbarDirectoriesProvider"></param>
		/// <param name="fileSystem"></param>
		/// <param name="appsCache"></param>
		/// <param name="logArchiveBuilderFactory"></param>
		public LogGatheringService(
			IToolbarDirectoriesProvider toolbarDirectoriesProvider,
			IFileSystem fileSystem,
			IAppsCache appsCache,
			Func<ILogArchiveBuilder> logArchiveBuilderFactory,
			IDirectoryListingService directoryListingService)
		{
			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
			_fileSystem = fileSystem;
			_appsCache = appsCache;
			_logArchiveBuilderFactory = logArchiveBuilderFactory;
			_directoryListingService = directoryListingService;
		}
		
		public Task<ILogArchive> GatherAllLogs()
		{
			Log.Info(nameof(GatherAllLogs));
			return BuildLogArchive(limitEachSubfolder: true, GatherAllLogs);
		}

		public Task<ILogArchive> GatherToolbarLogs()
		{
			Log.Info(nameof(GatherToolbarLogs));
			return BuildLogArchive(limitEachSubfolder: true, GatherToolbarLogs);
		}

		public Task<ILogArchive> GatherCorruptedLayoutLogs()
		{
			Log.Info(nameof(GatherCorruptedLayoutLogs));
			// Adds only the user settings and toolbar log folders and writes no files.txt listing;
			// the work is synchronous, so the delegate returns an already completed task.
			Func<ILogArchiveBuilder, Task> gatherLogs = logArchiveBuilder =>
			{
				Log.DebugFormat("Gathering UserSettings...");
				logArchiveBuilder.IncludeDirectoryIfExist(_toolbarDirectoriesProvider.UserSettingsDirectory);
				logArchiveBuilder.IncludeDirectoryIfExist(_toolbarDirectoriesProvider.ToolbarLogDirectory, "Logs\\Toolbar");
				return TaskHelper.CompletedTask;
			};
			return BuildLogArchive(limitEachSubfolder: true, builder => gatherLogs(builder));
		}

		public Task<ILogArchive> GatherAppLogs(string appKey)
		{
			Log.Info(nameof(GatherAppLogs));
			// Subfolders are not limited separately here, and the request asks for all of the
			// app's logs, with a listing and the builder's default target path.
			return BuildLogArchive(false, builder => GatherAppLogs(builder, new LogRequest(appKey)));
		}

		public Task<GatherAppsLogsResponse> GatherAppsLogs(IEnumerable<LogRequest> logsRequests, CleanUpPreferenceOverride cleanUpPreferenceOverride)
		{
			var requests = logsRequests.ToList();
			Log.Info("GatherAppsLogs: logs requests: " + string.Join(", ", requests));
			// Computed before the loop because every app delegate depends on it: when the full
			// toolbar set is requested, app folders go under "Logs", no per-app listings are
			// written, and Build limits each subfolder.
			var toolbarIncluded = requests.Any(logRequest => logRequest.AppKey == "TBNG" && logRequest.AllAppsLog);
			var gatheringRequests = new List<AppGatheringRequest>();
			
			foreach (LogRequest logRequest in requests)
			{
				if (logRequest.AppKey == "TBNG" && logRequest.AllAppsLog)
				{
					gatheringRequests.Add(new AppGatheringRequest(logRequest.AppKey, GatherToolbarLogs));
				}
				else
				{
					gatheringRequests.Add(new AppGatheringRequest(logRequest.AppKey, builder =>
					{
						// A files.txt listing is written for this app only when it asks for all
						// its logs and the toolbar set is not in the same request; for example
						// [AppA] alone gets a listing, while [AppA] together with [TBNG] does not.
						var appendAllAppsLog = !toolbarIncluded && logRequest.AllAppsLog;
						return GatherAppLogs(builder, logRequest, createListing: appendAllAppsLog, targetDirectory: toolbarIncluded ? "Logs" : null);
					}));
				}
			}
			return BuildLogArchive(toolbarIncluded, gatheringRequests, cleanUpPreferenceOverride);
		}

		/// <summary>
		/// Every key is checked against the apps cache first, so an unknown key, TBNG included, is
		/// stored as "App not found" and its delegate never runs. A delegate's exception is stored
		/// as its message under the app key, and the loop continues with the next request.
		/// </summary>
		private Task<GatherAppsLogsResponse> BuildLogArchive(bool limitEachSubfolder, List<AppGatheringRequest> gatheringRequests, CleanUpPreferenceOverride cleanUpPreferenceOverride = null)
		{
			return TaskHelper.RunOnThreadPool(async () =>
			{
				using var logArchiveBuilder = _logArchiveBuilderFactory();
				Log.DebugFormat("Gathering logs to archive...");
				using var _ = LogContextExtensions.CreateRoutineScope();
				Log.DebugFormat("Gathering logs to archive...");
				var failedAppKeys = new Dictionary<string, string>();
				foreach (var appGatheringRequest in gatheringRequests)
				{
					try
					{
						if (_appsCache.GetAppOrNull(appGatheringRequest.AppKey) is null)
						{
							failedAppKeys[appGatheringRequest.AppKey] = "App not found";
							continue;
						}
						await appGatheringRequest.GatheringStrategy(logArchiveBuilder);
					}
					catch (Exception e)
					{
						failedAppKeys[appGatheringRequest.AppKey] = e.Message;
					}
				}

				// When the failure count matches the request count, Build is skipped and null is
				// passed as the archive; an empty request list also takes this branch, because 0
				// equals 0.
				return failedAppKeys.Count == gatheringRequests.Count
					? new GatherAppsLogsResponse(null, failedAppKeys)
					: new GatherAppsLogsResponse(await logArchiveBuilder
							.Build(limitEachSubfolder, cleanUpPreferenceOverride), failedAppKeys);
			});
		}

		private class AppGatheringRequest
		{
			public string AppKey { get; }
			public Func<ILogArchiveBuilder, Task> GatheringStrategy { get; }
			
			public AppGatheringRequest(string appKey, Func<ILogArchiveBuilder, Task> gatheringStrategy)
			{
				AppKey = appKey;
				GatheringStrategy = gatheringStrategy;
			}
		}

		/// <summary>
		/// Unlike the list overload, no delegate is wrapped in a catch, so any exception faults the
		/// returned task and no archive is built.
		/// </summary>
		private Task<ILogArchive> BuildLogArchive(bool limitEachSubfolder, params Func<ILogArchiveBuilder, Task>[] gatherLogsFuncs)
		{
			return TaskHelper.RunOnThreadPool(async () =>
			{
				using var logArchiveBuilder = _logArchiveBuilderFactory();
				Log.DebugFormat("Gathering logs to archive...");
				using var _ = LogContextExtensions.CreateRoutineScope();

				Log.DebugFormat("Gathering logs to archive...");

				foreach (var gatherLogsFunc in gatherLogsFuncs)
				{
					await gatherLogsFunc(logArchiveBuilder);
				}
				return await logArchiveBuilder.Build(limitEachSubfolder);
			});
		}
		
		/// <summary>
		/// For each app with log retrieval enabled, adds its own log directory and every root log
		/// subfolder named with its key plus '-'. For example, key AppA matches folder AppA-2,
		/// which is stored as Logs\AppA-2. The toolbar folders are added last.
		/// </summary>
		private async Task GatherAllLogs(ILogArchiveBuilder logArchiveBuilder)
		{
			// For performance reasons we only have collect the listing from the installation folder
			await CreateAllFilesListing();

			Log.DebugFormat("Gathering all apps logs...");

			var suitableApps = _appsCache.AllApps.Where(app => app.IsLogsRetrievalEnabled).ToArray();
			var appFolders = suitableApps.Select(x => x.LogDirectory);
			var otherDirectories = _fileSystem
					.GetDirectoryInfos(_toolbarDirectoriesProvider.RootLogDirectory) //note -- this is slooow
					.Where(logDir => suitableApps.Any(app => logDir.Name.StartsWith($"{app.AppKey}-")))
					.Select(x => x.FullName);

			foreach (var appFolder in appFolders.Concat(otherDirectories))
			{
				logArchiveBuilder.IncludeDirectoryIfExist(appFolder, "Logs\\" + Path.GetFileName(appFolder));
			}
			
			AddToolbarLogDirs(logArchiveBuilder);
		}

		private async Task GatherToolbarLogs(ILogArchiveBuilder logArchiveBuilder)
		{
			// For performance reasons we only have collect the listing from the installation folder
			await CreateAllFilesListing();
			AddToolbarLogDirs(logArchiveBuilder);
		}

		/// <summary>
		/// Target paths: the toolbar log folder goes to Logs\Toolbar, each root subfolder starting
		/// with "Lite-" goes to Logs\&lt;folder name&gt;, the setup log folder goes to Setup, and
		/// user settings and automation logs use the builder's default.
		/// </summary>
		private void AddToolbarLogDirs(ILogArchiveBuilder logArchiveBuilder)
		{
			Log.DebugFormat("Gathering Toolbar logs...");
			string toolbarLogPath = _toolbarDirectoriesProvider.ToolbarLogDirectory;
			logArchiveBuilder.IncludeDirectoryIfExist(toolbarLogPath, "Logs\\Toolbar");
				
			Log.DebugFormat("Gathering Toolbar secondary login logs...");
			_fileSystem.GetDirectoryInfos(_toolbarDirectoriesProvider.RootLogDirectory)
				.Where(x => x.Name.StartsWith("Lite-"))
				.Select(x => x.FullName)
				.ForEach(x => logArchiveBuilder.IncludeDirectoryIfExist(x, "Logs\\" + Path.GetFileName(x)));
				
			Log.DebugFormat("Gathering Toolbar additional folders...");
			logArchiveBuilder.IncludeDirectoryIfExist(_toolbarDirectoriesProvider.UserSettingsDirectory);
			logArchiveBuilder.IncludeDirectoryIfExist(_toolbarDirectoriesProvider.AutomationLogDirectory);
			logArchiveBuilder.IncludeDirectoryIfExist(_toolbarDirectoriesProvider.SetupLogDirectory, "Setup");
		}

		/// <summary>
		/// Throws InvalidOperationException when the app disables log retrieval; GatherAppsLogs
		/// turns this into a failure entry, while the single-app GatherAppLogs lets it fault the
		/// task. TBNG maps to the toolbar log folder and "Lite-" secondary folders; any other key
		/// maps to its own log directory and "&lt;key&gt;-" folders.
		/// </summary>
		private async Task GatherAppLogs(ILogArchiveBuilder logArchiveBuilder, LogRequest logRequest, bool createListing = true, string targetDirectory = null)
		{
			var app = _appsCache.GetApp(logRequest.AppKey);
			if (!app.IsLogsRetrievalEnabled)
			{
				throw new InvalidOperationException($"App {logRequest.AppKey} is configured not to gather logs");
			}
			var logDirectory = logRequest.AppKey == "TBNG" ? _toolbarDirectoriesProvider.ToolbarLogDirectory : app.LogDirectory;
			var secondaryLoginSearchFolder = logRequest.AppKey == "TBNG" ? "Lite-" : $"{logRequest.AppKey}-";
			IEnumerable<string> secondaryFolders;

			if (createListing)
			{
				var folderPath = logDirectory;
				await CreateFileListing(folderPath, Path.Combine(folderPath, "files.txt"));
			}
			
			Log.DebugFormat($"Gathering {app.Name ?? logRequest.AppKey} logs...");
			// Sub-queries are read through LogSubQueries, so duplicates and covered paths are
			// removed before the builder sees them; an all-logs request passes an empty list.
			logArchiveBuilder.IncludeAppLogDirectoryIfExist(new AppLogInfo(app.AppId, app.Name, logDirectory, CombineTargetPath(targetDirectory, logDirectory), logRequest.LogSubQueries.ToList()));

			Log.DebugFormat($"Gathering {app.Name ?? logRequest.AppKey} secondary login logs...");
			secondaryFolders = _fileSystem.GetDirectoryInfos(_toolbarDirectoriesProvider.RootLogDirectory)
				.Where(x => x.Name.StartsWith(secondaryLoginSearchFolder))
				.Select(x => x.FullName);

			// We will add only the other secondary folders as separate zip entries if AllAppsLog is requested
			// The current folder logs are already included as a part of the all application logs.
			if (logRequest.AllAppsLog)
			{
				foreach (var secondaryLoginFolder in secondaryFolders)
				{
					if (createListing)
					{
						await CreateFileListing(secondaryLoginFolder, Path.Combine(secondaryLoginFolder, "files.txt"));
					}
					logArchiveBuilder.IncludeDirectoryIfExist(secondaryLoginFolder, CombineTargetPath(targetDirectory, secondaryLoginFolder));
				}
			}
		}

		async Task CreateAllFilesListing()
		{
			var folderToScan = _toolbarDirectoriesProvider.InstallationDirectory;
			var targetFilePath = Path.Combine(_toolbarDirectoriesProvider.ToolbarLogDirectory, "files.txt");

			await CreateFileListing(folderToScan, targetFilePath);
		}

		async Task CreateFileListing(string folderToScan, string targetFilePath)
		{
			// The core task is wrapped in TimeoutAfter with ten seconds, then passed to
			// TaskHelper.LogAndIgnoreExceptions with Log and a message naming the scanned folder.
			await TaskHelper.LogAndIgnoreExceptions(TaskHelper.TimeoutAfter(CreateFileListingCore(folderToScan, targetFilePath), TimeSpan.FromSeconds(10)), Log, $"Failed to list files in {folderToScan}");
		}

		async Task CreateFileListingCore(string folderToScan, string targetFilePath)
		{
			// The delay races the listing: if ten seconds pass first, the method returns normally,
			// and nothing here cancels the listing, which may still be writing files.txt.
			var cancel = Task.Delay(TimeSpan.FromSeconds(10));
			var createListing = _directoryListingService.CreateListing(folderToScan, targetFilePath);
			// The outer await yields whichever task finished first; awaiting that task again
			// rethrows the listing's exception if it faulted.
			await await TaskHelper.WhenAny(cancel, createListing);
		}

		/// <summary>
		/// Returns null when no target directory is given, which leaves placement to the builder;
		/// otherwise it keeps only the source folder's name, so ("Logs", C:\Logs\AppA-2) gives
		/// Logs\AppA-2.
		/// </summary>
		private string CombineTargetPath(string targetDirectoryRelative, string sourceDirectoryPath)
		{
			if (targetDirectoryRelative is null)
			{
				return null;
			}
			return Path.Combine(targetDirectoryRelative, Path.GetFileName(sourceDirectoryPath));
		}
	}
}
