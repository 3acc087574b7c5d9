/*
 * Rebuilds the running layout of every window from a fresh list of running window DTOs, and
 * handles pinning, unpinning, reordering, renaming and application migration for windows. All of
 * it works on the shared `_storableWindows` map, where each entry can hold a running and a saved
 * `WindowLayoutItem`. Most methods touch that map under `_windowAccessMapSync` or a per-window
 * lock. They raise `_desktopLayoutChangedSignal`, and for pin changes `_windowEventFiredSignal`,
 * only after the lock is released. Repository saves run outside the lock.
 */
using System.Reactive;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading.Tasks;

    using Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

    internal partial class WindowsLayoutController : IWindowsLayoutController, IPerWindowLayoutStreamProvider, IWindowEventsStreamProvider, IRunningTabClosedStreamProvider, IMissingAreaToAppKeyMappingDetector, IDisposable
    {
        private void RepairLayout(WindowDto[] allRunningWindowDtos, string actionType)
        {
            // Takes no lock itself and calls the NoLock helpers, so it works on `_storableWindows`
            // directly.
            Log.Info("Starting running layout recovery on " + actionType);

            // With broken-layout handling disabled, no recovery is attempted and the caller gets
            // an exception instead.
            if (_commandLineArguments.DisableBrokenLayoutHandling)
            {
                throw new Exception("Can't handle " + actionType + " due to inconsistent layout state");
            }

            // These four maps pool the per-area data of every running window so that it can be
            // handed back out by where each area sits now.
            var allAreaToAppKeyMappings = new Dictionary<string, string>();
            var allAreaToInnerLayoutMappings = new Dictionary<string, string>();
            var allAreaToContextsMappings = new Dictionary<string, PlexusContextDto[]>();
            var allAreaToTagsMappings = new Dictionary<string, IImmutableSet<string>>();

            // `Dictionary.Add` throws if the same area id appears in the running layouts of two
            // windows.
            foreach (var w in _storableWindows.Select(kvp => kvp.Value).Where(w => w.Running != null))
            {
                var windowLayout = w.Running;
                foreach (var e in windowLayout.AreaToAppKeyMapping)
                {
                    allAreaToAppKeyMappings.Add(e.Key, e.Value);
                }
                foreach (var e in windowLayout.AreaToInnerLayoutMapping)
                {
                    allAreaToInnerLayoutMappings.Add(e.Key, e.Value);
                }
                foreach (var e in windowLayout.AreaToContextsMapping)
                {
                    allAreaToContextsMappings.Add(e.Key, e.Value);
                }
                foreach (var e in windowLayout.AreaToTagsMapping)
                {
                    allAreaToTagsMappings.Add(e.Key, e.Value);
                }

                // Clearing `Running` here means a window missing from `allRunningWindowDtos` ends
                // with no running layout. A listed window gets a fresh one below.
                w.Running = null;
            }

            Log.Debug("allAreaToAppKeyMappings: " + allAreaToAppKeyMappings.Aggregate("", (string s, KeyValuePair<string, string> s1) => $"{s}, {s1}"));

            foreach (var allRunningWindowDto in allRunningWindowDtos)
            {
                // Area ids come from the tabs in the DTO, so data follows its tab. If area "1"
                // mapped to appX in window A and tab 1 now sits in window B's DTO, B receives
                // "1"->appX.
                var areaIdsWithinWindow = GetWindowTabIds(allRunningWindowDto).Select(id => id.ToString()).ToHashSet();

                var areaToAppKeyMappings = allAreaToAppKeyMappings.GetDictionarySubset(areaIdsWithinWindow);
                var areaToInnerLayoutMappings = allAreaToInnerLayoutMappings.GetDictionarySubset(areaIdsWithinWindow);
                var areaToContextsMappings = allAreaToContextsMappings.GetDictionarySubset(areaIdsWithinWindow);
                var areaToTagsMappings = allAreaToTagsMappings.GetDictionarySubset(areaIdsWithinWindow);

                Log.Debug($"AreaToAppKeyMapping for window {allRunningWindowDto.WindowId} ({allRunningWindowDto.Title}): {areaToAppKeyMappings.Aggregate("", (string s, KeyValuePair<string, string> s1) => $"{s}, {s1}")}");

                // `Running` was set to null above, so `GetWindowRunningLayoutNoLock` creates a new
                // layout object here rather than reusing the old one.
                if (_storableWindows.ContainsKey(allRunningWindowDto.WindowId))
                {
                    var windowLayout = GetWindowRunningLayoutNoLock(allRunningWindowDto.WindowId);
                    windowLayout.Dto = allRunningWindowDto;
                    windowLayout.AreaToAppKeyMapping = areaToAppKeyMappings;
                    windowLayout.AreaToInnerLayoutMapping = areaToInnerLayoutMappings;
                    windowLayout.AreaToContextsMapping = areaToContextsMappings;
                    windowLayout.AreaToTagsMapping = areaToTagsMappings;
                    windowLayout.UpdatedOn = DateTime.UtcNow;
                }
                else
                {
                    // An unknown window id becomes a new entry, starting with an empty
                    // `DefaultLayouts` map.
                    var windowLayout = new WindowLayoutItem
                    {
                        Dto = allRunningWindowDto,
                        AreaToAppKeyMapping = areaToAppKeyMappings,
                        AreaToInnerLayoutMapping = areaToInnerLayoutMappings,
                        AreaToContextsMapping = areaToContextsMappings,
                        AreaToTagsMapping = areaToTagsMappings,
                        DefaultLayouts = new Dictionary<string, string>()
                    };

                    RegisterNewWindowNoLock(windowLayout);
                }
            }

            // Duplicate checks run on saved layouts only after the running side is rebuilt. The
            // ids returned are those of saved windows that were changed.
            var coercedWindowIds = _layoutDeduplicator.FixPossibleSavedWindowsDuplicates(_storableWindows.Values.ToArray());
            if (coercedWindowIds.Any())
            {
                Log.Warn($"During Layout Repairing there is {coercedWindowIds.Length} saved windows coerced");
                Log.Info("Coerced windows: " + string.Join(", ", coercedWindowIds));
                // `Where` is deferred, so this filter runs when `BulkSave` enumerates it on the
                // thread pool, not at this line.
                var coercedWindows = _storableWindows.Values.Where(w => w.Saved?.Dto != null && coercedWindowIds.Contains(w.Saved.Dto.WindowId));
                // The save is scheduled on the thread pool and not awaited, so repair finishes
                // without waiting for the repository.
                TaskHelper.ScheduleOnThreadPool(async () => await _storableWindowRepository.BulkSave(coercedWindows)).IgnoreAwait(Log, "Failed to save coerced windows '" + string.Join(", ", coercedWindowIds) + "' after Layout Repairing");
            }

            // Fires once at the end, after both running and saved state have been updated.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        /// <summary>
        /// Expects `windowId` to be present; the indexer throws for an unknown id. A missing
        /// running layout is created and stored on the window before it is returned.
        /// </summary>
        private WindowLayoutItem GetWindowRunningLayoutNoLock(UiKey windowId)
        {
            var window = _storableWindows[windowId];
            return window.Running ?? (window.Running = new WindowLayoutItem());
        }

        /// <summary>
        /// Works from the layout's `Dto`, so it needs a layout whose `Dto` is set.
        /// </summary>
        private static IEnumerable<UiKey> GetWindowTabIds(WindowLayoutItem window)
        {
            return GetWindowTabIds(window.Dto);
        }

        /// <summary>
        /// Area ids are taken in the tab order given by `GetTabs`.
        /// </summary>
        private static IEnumerable<UiKey> GetWindowTabIds(WindowDto windowDto)
        {
            return windowDto.GetTabs().Select(tab => tab.AreaId);
        }

        public PinnedDto PinWindow(UiKey windowId)
        {
            PinnedDto pin;

            // The favorites controller receives the whole window map, so the map-wide lock is
            // taken, not a per-window one.
            lock (_windowAccessMapSync)
            {
                pin = _favoriteWindowsController.PinWindow(_storableWindows, windowId);
            }

            // Signals are sent after the lock is released, so subscribers that read the controller
            // don't run while it is held.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            _windowEventFiredSignal.OnNext(new WindowEventStreamUnit(windowId.ToString(), WindowEventType.AddedToFavorites));

            return pin;
        }

        public void UnpinWindow(UiKey windowId)
        {
            // Only this window's access object is locked, as only one entry is read.
            lock (GetWindowAccess(windowId))
            {
                if (!_storableWindows.TryGetValue(windowId, out var window))
                {
                    Log.Warn($"Cannot find unknown window: [id: {windowId};]");
                    // Returns before any signal, so an unknown id produces no layout change or
                    // favorites event.
                    return;
                }

                _favoriteWindowsController.UnpinWindow(windowId, window);
            }

            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            _windowEventFiredSignal.OnNext(new WindowEventStreamUnit(windowId.ToString(), WindowEventType.RemovedFromFavorites));
        }

        /// <summary>
        /// Returns only the windows whose pin data the controller changed. An empty result means
        /// nothing moved, and no signal is sent.
        /// </summary>
        public IDictionary<UiKey, PinnedDto> ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex)
        {
            Dictionary<UiKey, PinnedDto> shiftedWindows;
            lock (_windowAccessMapSync)
            {
                shiftedWindows = _favoriteWindowsController.ChangeWindowPinnedOrder(_storableWindows, windowId, newPinnedIndex);
            }

            if (shiftedWindows.Any())
            {
                _desktopLayoutChangedSignal.OnNext(Unit.Default);
            }
            return shiftedWindows;
        }

        private async Task<UiKey[]> MigrateApplicationsInRunningWindows()
        {
            Log.Info("Migrating running windows");

            WindowLayoutItem[] runningWindowLayouts;
            lock (_windowAccessMapSync)
            {
                // Snapshots the running layouts under the lock. The migrator then works on that
                // array outside it.
                runningWindowLayouts = _storableWindows.Values.Select(sw => sw.Running).Where(wli => wli != null).ToArray();
            }

            return await _windowApplicationsMigrator.MigrateApplications(runningWindowLayouts);
        }

        private async Task<UiKey[]> MigrateApplicationsInSavedWindows()
        {
            Log.Info("Migrating saved windows");

            WindowLayoutItem[] savedWindowLayouts;
            lock (_windowAccessMapSync)
            {
                // Same as for running windows, but collects the saved layouts. Windows with no
                // saved layout are skipped.
                savedWindowLayouts = _storableWindows.Values.Select(sw => sw.Saved).Where(wli => wli != null).ToArray();
            }

            return await _windowApplicationsMigrator.MigrateApplications(savedWindowLayouts);
        }

        public async Task RenameWindows(IDictionary<UiKey, WindowTitles> renamedWindows)
        {
            var renamedSavedWindows = new List<StorableWindow>();
            lock (_windowAccessMapSync)
            {
                foreach (var renamedWindow in renamedWindows)
                {
                    // Ids not in the map are ignored without a log.
                    if (_storableWindows.TryGetValue(renamedWindow.Key, out var storableWindow))
                    {
                        // A running title changes only in memory. Only saved titles are queued for
                        // the repository.
                        if (renamedWindow.Value.Running != null && storableWindow.Running?.Dto != null)
                        {
                            storableWindow.Running.Dto.Title = renamedWindow.Value.Running;
                        }
                        if (renamedWindow.Value.Saved != null && storableWindow.Saved?.Dto != null)
                        {
                            storableWindow.Saved.Dto.Title = renamedWindow.Value.Saved;
                            renamedSavedWindows.Add(storableWindow);
                        }
                    }
                }
            }

            // Fires whenever the input is non-empty, even if no id matched a known window.
            if (renamedWindows.Any())
            {
                _desktopLayoutChangedSignal.OnNext(Unit.Default);
            }

            if (renamedSavedWindows.Any())
            {
                Log.Info($"Renamed {renamedSavedWindows.Count} saved windows. Saving these windows to repository");
                Log.Info("Renamed windows: " + string.Join(", ", renamedSavedWindows));
                // The save is awaited outside the lock, so callers see repository failures.
                await _storableWindowRepository.BulkSave(renamedSavedWindows);
            }
        }


        public Dictionary<UiKey, string> GetAreaToAppKeyMappings(IEnumerable<UiKey> windowIds)
        {
            lock (_windowAccessMapSync)
            {
                // The dictionary is fully built inside the lock, because `ToDictionary` forces the
                // lazy query before the lock is released.
                return windowIds.Select(id =>
                    {
                        _storableWindows.TryGetValue(id, out var value);
                        return value;
                    })
                    .Where(w => w != null)
                    .SelectMany(w =>
                    {
                        var windowStates = new List<KeyValuePair<string, string>>();
                        if (w.Running != null)
                        {
                            // Running entries are added before saved ones, so for the same area
                            // the running app key wins. With running "5"->appA and saved
                            // "5"->appB, area 5 maps to appA.
                            windowStates.AddRange(w.Running.AreaToAppKeyMapping);
                        }
                        if (w.Saved != null)
                        {
                            windowStates.AddRange(w.Saved.AreaToAppKeyMapping);
                        }

                        // Null app keys are dropped before grouping, so a saved non-null key can
                        // fill in for a running null.
                        return windowStates.Where(kvp => kvp.Value != null);
                    })
                    .GroupBy(kvp => kvp.Key)
                    .ToDictionary(g => UiKey.Create(g.Key), g => g.First().Value);
            }
        }
    }
}
