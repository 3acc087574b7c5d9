/*
 * Coordinates the toolbar's workspace layouts: at startup it loads layout metadata and either
 * opens a saved layout or reopens the running windows, and later it writes the running windows
 * back to storage. It also passes layout create, rename, copy, delete and archive-restore calls on
 * to the repository. Initialize has to run first, because _isLayoutLoaded gates both
 * UpdateRunningLayout and CollectLayout. CollectLayout gets the running windows by dumping
 * workspaces through the workspace manager and translating them. Overlapping collects share one
 * in-flight task, and overlapping saves do the same. Two locks split the shared state: one for the
 * load and save flags and tasks, one for the cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.WhatsNew;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
	internal class LayoutController : ILayoutController
	{
		private static readonly ILog Log = LogManager.GetLogger<LayoutController>();

		/// <summary>
		/// Guards _isLayoutLoaded, _isLayoutFinallySaving, _isLayoutFinallySaved, _savingInProgress
		/// and _dumpingLayoutInProgress; CancelSavingLayout takes only _canSaveLayoutAccess, never
		/// this lock.
		/// </summary>
		private readonly object _layoutActionsAccess = new object();
		private readonly object _canSaveLayoutAccess = new object();

		/// <summary>
		/// Resolved on the first .Value access, which happens in InitLayouts during Initialize or
		/// in whichever method needs the workspace manager first.
		/// </summary>
		private readonly Lazy<IWorkspaceManager> _workspaceManager;
		private readonly ILayoutRepository _layoutRepository;
		private readonly IWindowsLayoutController _windowsLayoutController;
		private readonly IDesktopLayoutSelector _desktopLayoutSelector;
		private readonly IAppsMetadataRestorer _appsMetadataRestorer;
		private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
		private readonly IWhatsNewController _whatsNewController;
		private readonly IWindowsReporter _windowsReporter;
		private readonly ILayoutProvider _layoutProvider;
		private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;

		/// <summary>
		/// Set in Initialize's finally block, so it becomes true even when loading throws or
		/// restoreLayout is false; until then saves and collects return early.
		/// </summary>
		private bool _isLayoutLoaded;
		/// <summary>
		/// Set by SaveLayoutFinally; a finishing save copies it into _isLayoutFinallySaved, after
		/// which every UpdateRunningLayout call returns immediately.
		/// </summary>
		private bool _isLayoutFinallySaving;
		private bool _isLayoutFinallySaved;
		/// <summary>
		/// Nothing in this class sets this back to true, so after one CancelSavingLayout every
		/// later save stops right after collecting windows.
		/// </summary>
		private bool _canSaveLayout = true;
		/// <summary>
		/// Both tasks start completed so that the first save or collect sees IsCompleted and
		/// becomes the owner that does the real work.
		/// </summary>
		private Task _savingInProgress = TaskHelper.CompletedTask;
		private Task<IEnumerable<WindowLayoutItem>> _dumpingLayoutInProgress = Task.FromResult(Enumerable.Empty<WindowLayoutItem>());
		private ICommandLineArguments _commandLineArguments;

		public LayoutController(
			Lazy<IWorkspaceManager> workspaceManager,
			ILayoutRepository layoutRepository,
			IWindowsLayoutController windowsLayoutController,
			IDesktopLayoutSelector desktopLayoutSelector,
			IAppsMetadataRestorer appsMetadataRestorer,
			IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
			IWhatsNewController whatsNewController,
			IWindowsReporter windowsReporter,
			ILayoutProvider layoutProvider,
			ICommandLineArguments commandLineArguments,
			IPersonalFeatureFlagManager personalFeatureFlagManager)
		{
			_workspaceManager = workspaceManager;
			_layoutRepository = layoutRepository;
			_windowsLayoutController = windowsLayoutController;
			_desktopLayoutSelector = desktopLayoutSelector;
			_appsMetadataRestorer = appsMetadataRestorer;
			_autopushAnalyticServiceClient = autopushAnalyticServiceClient;
			_whatsNewController = whatsNewController;
			_windowsReporter = windowsReporter;
			_layoutProvider = layoutProvider;
			_commandLineArguments = commandLineArguments;
			_personalFeatureFlagManager = personalFeatureFlagManager;
		}

		public void CancelSavingLayout()
		{
			lock (_canSaveLayoutAccess)
				_canSaveLayout = false;
		}

		/// <summary>
		/// Passing restoreLayout as false cancels saving for the controller's lifetime. Exceptions
		/// from loading are logged and swallowed, so callers always see a completed task.
		/// </summary>
		public async Task Initialize(bool restoreLayout = true)
		{
			Log.Info(m => m("Load Magneto layout"));

			try
			{
				if (restoreLayout)
				{
					await InitLayouts();
					await RestoreLayout();
				}
				else
				{
					Log.Info(m => m("Layout wasn't restored, saving operations wouldn't be performed."));
					CancelSavingLayout();
				}
			}
			catch (Exception ex)
			{
				Log.Warn(m => m("Cannot load layout from storage"), ex);
			}
			finally
			{
				// Runs in finally so saves and collects are unblocked even after a failed restore.
				lock (_layoutActionsAccess)
					_isLayoutLoaded = true;
			}
		}

		/// <summary>
		/// The flag is set before the update, so if another save is already running, this call only
		/// waits for it, and that save's finally still marks the layout as finally saved. The
		/// forced save is then not performed.
		/// </summary>
		public async Task SaveLayoutFinally()
		{
			lock (_layoutActionsAccess)
				_isLayoutFinallySaving = true;

			await UpdateRunningLayout(true);
		}

		/// <summary>
		/// Running windows come from CollectLayout; saved windows are filtered to the ids listed in
		/// the current layout. On any exception the default LayoutPairDto created above is
		/// returned.
		/// </summary>
		public async Task<LayoutPairDto> GetCurrentLayoutWindows()
		{
			var fullLayoutDto = new LayoutPairDto();
			try
			{
				var runningWindows = await CollectLayout();

				var loadCurrentLayout = await _layoutRepository.LoadCurrentLayout();
				var savedLayoutWindows = loadCurrentLayout?.WindowKeys;
				// A missing layout or null WindowKeys gives an empty set, so no saved window
				// matches and Saved ends up empty.
				var savedLayoutWindowsSearchable = new HashSet<UiKey>(savedLayoutWindows ?? Enumerable.Empty<UiKey>());
				var savedWindows = _windowsLayoutController.GetSavedWindows(sw => savedLayoutWindowsSearchable.Contains(sw.Dto.WindowId));

				fullLayoutDto = new LayoutPairDto
				{
					Running = runningWindows.ToArray(),
					Saved = savedWindows.ToArray(),
					RunningUpdatedOn = DateTime.UtcNow,
					SavedUpdatedOn = loadCurrentLayout?.UpdatedOn
				};
			}
			catch (Exception ex)
			{
				Log.Warn(m => m("Error on collecting layout"), ex);
			}

			return fullLayoutDto;
		}

		public async Task<WindowLayoutItem[]> GetSavedLayoutWindows(UiKey layoutId)
		{
			var savedLayoutWindowIds = await _layoutRepository.GetSavedLayoutWindowsIds(layoutId);
			var savedWindows = await _windowsLayoutController.GetSavedLayoutWindows(layoutId, savedLayoutWindowIds);
			return savedWindows.ToArray();
		}

		/// <summary>
		/// Same as GetCurrentLayoutWindows except that every saved window is returned, whether or
		/// not the current layout lists it.
		/// </summary>
		public async Task<LayoutPairDto> GetAllWindows()
		{
			var fullLayoutDto = new LayoutPairDto();
			try
			{
				var runningWindows = await CollectLayout();

				var loadCurrentLayout = await _layoutRepository.LoadCurrentLayout();
				var savedWindows = _windowsLayoutController.GetSavedWindows(_ => true);

				fullLayoutDto = new LayoutPairDto
				{
					Running = runningWindows.ToArray(),
					Saved = savedWindows.ToArray(),
					RunningUpdatedOn = DateTime.UtcNow,
					SavedUpdatedOn = loadCurrentLayout?.UpdatedOn
				};
			}
			catch (Exception ex)
			{
				Log.Warn(m => m("Error on collecting layout"), ex);
			}

			return fullLayoutDto;
		}

        /// <summary>
        /// Reopens the current layout from storage. All saved windows get IsChanged cleared, and
        /// only those listed in the layout get the shared opened timestamp. Both sets go to
        /// OpenWindows, and the result is null on any failure.
        /// </summary>
        public async Task<IOpeningWindowsState> RevertLayout()
		{
			using (LogContextExtensions.CreateCorrelationIdContext("Revert layout"))
			{
				Log.Info(m => m("Loading saved Magneto layout"));
				try
				{
					var loadCurrentLayout = await _layoutRepository.LoadCurrentLayout();
					var savedLayoutWindows = loadCurrentLayout?.WindowKeys;
					var openSavedWindowsIds = new HashSet<UiKey>(savedLayoutWindows ?? Enumerable.Empty<UiKey>());
					var savedWindows = _windowsLayoutController.GetSavedWindows(_ => true).ToArray();
					foreach (var sw in savedWindows)
					{
						sw.Dto.IsChanged = false;
					}
					var openSavedWindows = savedWindows.Where(sw => openSavedWindowsIds.Contains(sw.Dto.WindowId)).ToArray();
					var timestamp = DateTimeUnixTime.GetCurrentUnixTime();
					openSavedWindows.ForEach(w => w.Dto.OpenedOnEpochTimestamp = timestamp);
					var request = new OpenWindowsRequest
					{
						RunningWindows = openSavedWindows.Select(w => w.Dto).ToArray(),
						SavedWindows = savedWindows.Select(w => w.Dto).ToArray()
					};

					// Running windows are deleted here only when the flag is on; RestoreLayout
					// deletes them only when the same flag is off.
					if (await _personalFeatureFlagManager.GetFlagValueAsync("toolbar.delete_running_windows_correctly", false))
					{
						await _windowsLayoutController.DeleteAllRunningWindows();
					}

					await _appsMetadataRestorer.PrepareToRestoration(openSavedWindows);
					return await _workspaceManager.Value.OpenWindows(request, LaunchReferrer.RevertLayout);
				}
				catch (Exception ex)
				{
					Log.Warn(m => m("Cannot load layout from storage"), ex);
					return null;
				}
			}
		}

        /// <summary>
        /// Concurrent calls coalesce. If call A finds the previous save completed, it installs its
        /// own completion source and saves. A call B arriving meanwhile awaits A's task and returns
        /// without saving its own snapshot. A's task is completed, not faulted, so B never sees A's
        /// exception, while A logs it and rethrows it.
        /// </summary>
        public async Task UpdateRunningLayout(bool force = false)
        {
            Log.Info(m => m("Save Magneto layout"));

            TaskCompletionSource saveCompletionSource = null;
            Task savingInProgress;
            lock (_layoutActionsAccess)
            {
                if (!_isLayoutLoaded)
                {
                    Log.Debug(m => m("Load Layout action hasn't been applied yet. Skipping save"));
                    return;
                }
                if (_isLayoutFinallySaved)
                {
                    Log.Debug(m => m("Layout has been already finally saved. Skipping save"));
                    return;
                }
                // The current task is read under the lock so the waiting path awaits exactly the
                // save that was running at the check.
                savingInProgress = _savingInProgress;
                if (_savingInProgress.IsCompleted)
                {
                    saveCompletionSource = new TaskCompletionSource();
                    _savingInProgress = saveCompletionSource.Task;
                }
            }
            if (saveCompletionSource == null)
            {
                Log.Debug(m => m("Save Layout action is in progress. Skipping and waiting for previous action to complete"));
                await savingInProgress;
                return;
            }
            try
            {
                var windows = await CollectLayout();
                // The cancel check comes after collecting, so windows are still dumped when saving
                // is cancelled. Returning here still runs the finally block below.
                lock (_canSaveLayoutAccess)
                {
                    if (!_canSaveLayout)
                    {
                        Log.Info(m => m("Layout saving is cancelled"));
                        return;
                    }
                }
                // Materialises once so the sequence from CollectLayout is not enumerated again by
                // the bulk update.
                var windowLayoutItems = windows as WindowLayoutItem[] ?? windows.ToArray();
                await _windowsLayoutController.BulkUpdateRunningWindows(windowLayoutItems, force);
            }
            catch (Exception ex)
            {
                Log.Error(m => m("Error saving layout"), ex);
                throw;
            }
            finally
            {
                lock (_layoutActionsAccess)
                    _isLayoutFinallySaved = _isLayoutFinallySaving;
                saveCompletionSource.TryComplete();
            }
        }

		/// <summary>
		/// Updates the stored area first, then registers the app with the workspace manager.
		/// </summary>
		public void PopulateAreaWithApp(UiKey areaId, string appKey)
		{
			_windowsLayoutController.PopulateAreaWithApp(areaId, appKey);
			_workspaceManager.Value.RegisterNewAppInArea(areaId, appKey);
		}

		public Task<LayoutDto> CreateLayout(string name)
		{
			// The id is a new GUID in "N" format: 32 hex digits without hyphens.
			var generatedLayoutId = GenerateLayoutId();
			Log.Info(m => m($"Create new layout with name '{name}' and generated id '{generatedLayoutId.ToString()}'"));
			return _layoutRepository.CreateLayout(generatedLayoutId, name);
		}

		public Task<LayoutDto> SaveLayout(LayoutDto layoutDto)
		{
			return _layoutRepository.SaveLayout(layoutDto);
		}

		public async Task<LayoutDto> SetCurrentLayout(UiKey id)
		{
			Log.Info(m => m($"Setting current layout '{id.ToString()}'"));
			await _layoutRepository.SetCurrentLayout(id);
			return _layoutProvider.GetCurrentLayout();
		}

		/// <summary>
		/// A null or empty name is ignored without an error; otherwise the current layout is
		/// renamed.
		/// </summary>
		public async Task ChangeCurrentLayoutName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			await RenameLayout(_layoutProvider.GetCurrentLayout().Id, name);
		}

		public async Task<LayoutDto> RenameLayout(UiKey id, string name)
		{
			Log.Info(m => m($"Setting new layout name '{name}' for layout '{id.ToString()}'"));
			return await _layoutRepository.RenameLayout(id, name);
		}

		public async Task LayoutDeleted(UiKey id)
		{
			Log.Info(m => m($"Deleting layout '{id.ToString()}'"));
			// Only the layout currently open is protected; any other id is passed to the
			// repository for deletion.
			if (_layoutProvider.GetCurrentLayout().Id == id)
			{
				throw new InvalidOperationException("Unable to delete current opened layout");
			}

			await _layoutRepository.DeleteLayout(id);
		}

		public Task<LayoutDto> CopyLayout(UiKey id, string newLayoutName)
		{
			Log.Info(m => m($"Copying layout '{id.ToString()}'"));
			var generatedNewId = GenerateLayoutId();
			return _layoutRepository.CopyLayout(id, generatedNewId, newLayoutName);
		}

		/// <summary>
		/// The steps run in a fixed order. The running windows are captured first, the current
		/// state is archived as a return point, and the archived version is written over the
		/// layout. The captured windows and the layout are then closed, and after a two-second
		/// pause all windows are reloaded and the layout reverted. RevertLayout's null result on
		/// failure is ignored here.
		/// </summary>
		public async Task RestoreLayoutFromArchive(UiKey layoutId, LayoutArchiveVersionDto archivedVersion)
		{
			using (LogContextExtensions.CreateCorrelationIdContext($"Restore layout {layoutId} from archive"))
			{
				Log.Info(m => m($"Restoring layout '{layoutId.ToString()}' in place from archive (suffix '{archivedVersion.Suffix}')"));

				var currentWindows = await GetCurrentLayoutWindows();

				// The suffix is "BeforeRestore_" followed by the UTC time from two-digit year down
				// to milliseconds.
				var preRestoreSuffix = $"BeforeRestore_{DateTime.UtcNow:yyMMddHHmmssfff}";
				Log.Info(m => m($"Archiving current state of layout '{layoutId.ToString()}' as a return point (suffix '{preRestoreSuffix}') before restoring"));
				await _layoutRepository.ArchiveCurrentStateAsync(preRestoreSuffix);
				await _layoutRepository.RestoreLayoutFromArchiveInPlace(archivedVersion, layoutId);

				Log.Info(m => m($"Reloading layout '{layoutId.ToString()}' so live windows match the restored data"));
				// Uses the running windows captured before the restore, so the windows being
				// closed are the ones from before the stored data changed.
				foreach (var window in currentWindows.Running)
				{
					_workspaceManager.Value.CloseWindow(window.Dto.WindowId, force: true);
				}
				_windowsLayoutController.CloseLayout();
				await Task.Delay(2000);
				await _windowsLayoutController.LoadAllWindows();
				await RevertLayout();
			}
		}

		/// <summary>
		/// A non-blank command-line suggestion wins. Otherwise the most recently used layout is
		/// chosen: with history {a: 10:00, b: 11:00}, ordering by time descending gives "b". An
		/// empty history falls back to the current layout's id.
		/// </summary>
		public async Task<UiKey> GetSuggestedLayoutId()
		{
			if (!string.IsNullOrWhiteSpace(_commandLineArguments.SuggestedLayout))
			{
				return UiKey.Create(_commandLineArguments.SuggestedLayout);
			}

			var layoutActivity = await GetLayoutUsageHistory();
			return layoutActivity.Any()
				? UiKey.Create(layoutActivity.OrderByDescending(kvp => kvp.Value).First().Key)
				: _layoutProvider.GetCurrentLayout().Id;
		}

		public Task<Dictionary<string, DateTime>> GetLayoutUsageHistory() => _layoutRepository.GetLayoutUsageHistory();

		private UiKey GenerateLayoutId()
		{
			return UiKey.Create(Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// The repository is initialised before the provider is queried. The workspace manager then
		/// gets an id-to-name map of all layouts and the current layout's id and name.
		/// </summary>
		private async Task InitLayouts()
		{
			await _layoutRepository.Initialize();
			var layouts = _layoutProvider.GetAllLayouts();
			var currentLayout = _layoutProvider.GetCurrentLayout();
			await _workspaceManager.Value.UpdateLayouts(layouts.ToDictionary(l => l.Id, l => l.Name));
			await _workspaceManager.Value.SetCurrentLayout(currentLayout.Id, currentLayout.Name);
		}

		private async Task RestoreLayout()
		{
			using (LogContextExtensions.CreateCorrelationIdContext("Restore layout"))
			{
				// Note that GetCurrentLayout().Id is dereferenced here before the null check
				// below, which only covers the layout list lookup.
				var currentLayoutId = _layoutProvider.GetCurrentLayout().Id;

				var layouts = _layoutProvider.GetAllLayouts();
				var currentLayoutItem = layouts.FirstOrDefault(l => l.Id == currentLayoutId);
				if (currentLayoutItem == null)
				{
					Log.Debug(m => m("No layout in preferences"));
				}

				var windows = await _windowsLayoutController.LoadAllWindows();
				var runningWindows = await _windowsLayoutController.GetRunningWindows();
				// With no matching layout the set is empty, so no saved window is marked loaded
				// and savedLayoutWindows is empty.
				var savedWindowsSearchable = currentLayoutItem == null ? new HashSet<UiKey>() : new HashSet<UiKey>(currentLayoutItem.WindowKeys);
				// Saved windows that belong to the current layout are marked as loaded; windows
				// with no saved part are skipped.
				foreach (var w in windows.Where(w => w.Saved != null).Where(w => savedWindowsSearchable.Contains(w.Saved.Dto.WindowId)).ToArray())
				{
					w.Saved.Dto.IsUnloaded = false;
				}
				var savedWindows = windows.Where(w => w.Saved != null).Select(w => w.Saved).ToArray();
				foreach (var sw in savedWindows)
				{
					sw.Dto.IsChanged = false;
				}
				var savedLayoutWindows = savedWindows.Where(w => savedWindowsSearchable.Contains(w.Dto.WindowId)).ToArray();

				ReportAllWindows(runningWindows, savedWindows, savedLayoutWindows);

								// When the selector chooses Saved without naming a layout, the id
								// comes from GetSuggestedLayoutId.
								var loadingStatus = await _desktopLayoutSelector.SelectLayoutToLoad();
								if (loadingStatus.Selection == LayoutSelection.Saved && string.IsNullOrEmpty(loadingStatus.LayoutId))
								{
									loadingStatus.LayoutId = (await GetSuggestedLayoutId()).ToString();
								}
				Log.Info(m => m(loadingStatus.Selection == LayoutSelection.Saved
					? $"Selected to load saved layout {loadingStatus.LayoutId}."
					: $"Selected to load running layout."));

				// The restore event is queued for analytics before either branch runs, so it is
				// sent even if opening windows fails later.
				_autopushAnalyticServiceClient.EnqueueEventPublish(LayoutActionEvent.Create(
					LayoutAction.Restore,
					LayoutActionSource.Launch,
					EventsHelper.ConvertLayoutSelectionResultToType(loadingStatus.Selection)));

				if (loadingStatus.Selection == LayoutSelection.Saved)
				{
					// This is the inverse of the check in RevertLayout: running windows are
					// deleted before loading only when the flag is off.
					if (!await _personalFeatureFlagManager.GetFlagValueAsync("toolbar.delete_running_windows_correctly", false))
					{
						await _windowsLayoutController.DeleteAllRunningWindows();
					}
					var openingWindows = await _workspaceManager.Value.LoadLayout(UiKey.Create(loadingStatus.LayoutId));
					if (openingWindows != null)
					{
						// Once loading finishes the workspace is saved, whatever the outcome of
						// Loaded, because ContinueWith runs with default options; the continuation
						// is not awaited.
						openingWindows.Loaded.ContinueWith(task =>
						{
							_workspaceManager.Value.SaveWorkspace();
						}).IgnoreAwait();
					}
				}
				else
				{
					await RestoreRunningWindows(runningWindows, savedWindows);
				}

				// Runs in both branches, so the opened time is recorded whether a saved or the
				// running layout was loaded.
				await _layoutRepository.SetCurrentLayoutOpenedOn();
			}
		}

		/// <summary>
		/// Runs the report on the thread pool without awaiting it; failures are only logged with
		/// the given message.
		/// </summary>
		private void ReportAllWindows(
			WindowLayoutItem[] runningWindows,
			WindowLayoutItem[] savedWindows,
			WindowLayoutItem[] savedLayoutWindows)
		{
			TaskHelper.ScheduleOnThreadPool(() =>
			{
				_windowsReporter.ReportAllWindows(
					runningWindows,
					savedWindows,
					savedLayoutWindows);
			}).IgnoreAwait(Log, "Failed to report layout windows");
		}

		/// <summary>
		/// Every running window gets the same opened timestamp. App metadata is prepared and the
		/// what's-new controller initialised before the windows are opened.
		/// </summary>
		private async Task RestoreRunningWindows(WindowLayoutItem[] runningWindows, WindowLayoutItem[] savedWindows)
		{
			var timestamp = DateTimeUnixTime.GetCurrentUnixTime();
			runningWindows.ForEach(w => w.Dto.OpenedOnEpochTimestamp = timestamp);
			var request = new OpenWindowsRequest
			{
				RunningWindows = runningWindows.Select(w => w.Dto).ToArray(),
				SavedWindows = savedWindows.Select(w => w.Dto).ToArray()
			};

			await _appsMetadataRestorer.PrepareToRestoration(runningWindows);
			_whatsNewController.Init();
			await _workspaceManager.Value.OpenWindows(request, LaunchReferrer.RestoreLayout);
		}

		/// <summary>
		/// Returns an empty sequence before Initialize finishes. Overlapping calls share the
		/// owner's task and get the same result. On failure the owner rethrows, but its finally
		/// completes the shared task with an empty sequence, so waiters receive no windows rather
		/// than the exception.
		/// </summary>
		private async Task<IEnumerable<WindowLayoutItem>> CollectLayout()
		{
			TaskCompletionSource<IEnumerable<WindowLayoutItem>> collectLayoutCompletionSource = null;
			Task<IEnumerable<WindowLayoutItem>> dumpingLayoutInProgress;
			lock (_layoutActionsAccess)
			{
				if (!_isLayoutLoaded)
				{
					Log.Debug(m => m("Load Layout action hasn't been applied yet. Returning empty layout"));
					return Enumerable.Empty<WindowLayoutItem>();
				}
				dumpingLayoutInProgress = _dumpingLayoutInProgress;
				if (_dumpingLayoutInProgress.IsCompleted)
				{
					collectLayoutCompletionSource = new TaskCompletionSource<IEnumerable<WindowLayoutItem>>();
					_dumpingLayoutInProgress = collectLayoutCompletionSource.Task;
				}
			}
			if (collectLayoutCompletionSource == null)
			{
				Log.Debug(m => m("Collect Layout action is in progress. Skipping and waiting for previous action to complete"));
				return await dumpingLayoutInProgress;
			}
			var runningWindows = Enumerable.Empty<WindowLayoutItem>();
			try
			{
				// ConfigureAwait(false) lets the translation and the rest of this method continue
				// on a thread-pool thread rather than the caller's context.
				var halfLayoutDtos = await _workspaceManager.Value.DumpWorkspaces().ConfigureAwait(false);
				runningWindows = await _windowsLayoutController.TranslateRunningWindows(halfLayoutDtos);
			}
			catch (Exception ex)
			{
				Log.Error(m => m("Error on dumping layout"), ex);
				throw;
			}
			finally
			{
				collectLayoutCompletionSource.TrySetResult(runningWindows);
			}
			return runningWindows;
		}
	}
}
