/*
 * Keeps each window's saved and running layout in the in-memory _storableWindows map, which
 * _windowAccessMapSync guards. LoadAllWindows fills that map from the repository, deduplicates and
 * migrates the entries, and writes back only the windows that changed. The run, save, tag and
 * delete operations then move windows between the saved and running states in that map. After a
 * change they push a value through _desktopLayoutChangedSignal, mostly once the lock is released.
 * The remaining queries read app keys from the running windows under the same lock.
 */
using Autofac;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using Google.Protobuf.WellKnownTypes;
using Plexus.Channels;
using Polly;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    internal partial class WindowsLayoutController : IWindowsLayoutController, IPerWindowLayoutStreamProvider, IWindowEventsStreamProvider, IRunningTabClosedStreamProvider, IMissingAreaToAppKeyMappingDetector, IDisposable
    {
        public void PopulateRunningAreaWithTags(UiKey areaId, IImmutableSet<string> tags)
        {
            var found = false;
            lock (_windowAccessMapSync)
            {
                // Takes the first window whose running tabs include this area; any later window
                // holding the same area is left untouched.
                var storableWindow = _storableWindows
                    .Where(kvp => kvp.Value.Running?.Dto != null)
                    .Where(kvp => kvp.Value.Running.Dto.GetTabs().Select(t => t.AreaId).ToHashSet().Contains(areaId))
                    .Select(kvp => kvp.Value)
                    .FirstOrDefault();
                if (storableWindow is not null)
                {
                    // Replaces any existing tag set for the area, keyed by the area id's string
                    // form.
                    storableWindow.Running.AreaToTagsMapping[areaId.ToString()] = tags;
                    found = true;
                }
                else
                {
                    Log.Warn($"Cannot find corresponding window for areaId={areaId} with for populate context ids");
                }
            }

            // The signal is raised outside the lock, and only when a window was updated.
            if (found)
            {
                _desktopLayoutChangedSignal.OnNext(Unit.Default);
            }
        }

        public bool TryUpdateSavedWindow(Func<WindowLayoutItem, bool> windowSelector, Func<WindowLayoutItem, bool> changeAction)
        {
            WindowLayoutItem foundWindow;
            bool result;
            lock (_windowAccessMapSync)
            {
                // The selector sees only saved items that have a DTO; changeAction edits the found
                // item in place and returns whether anything changed.
                foundWindow = _storableWindows.Values.Select(w => w.Saved).Where(s => s?.Dto != null).FirstOrDefault(windowSelector);
                // Short-circuits, so changeAction is never called when no window matches.
                result = foundWindow is not null && changeAction(foundWindow);
            }

            if (foundWindow is not null && result)
            {
                // Persisting is not awaited; the change signal is raised in the continuation after
                // the repository update finishes, so the caller gets its result before that.
                _storableWindowRepository.UpdateSaved(foundWindow).ContinueWith(task =>
                {
                    _desktopLayoutChangedSignal.OnNext(Unit.Default);
                }).IgnoreAwait(Log, "Failed to updated saved window");
            }

            return result;
        }

        public WindowLayoutItem RunWindow(UiKey windowId)
        {
            lock (_windowAccessMapSync)
            {
                var windowToRun = RunWindowNoLock(windowId);
                if (windowToRun is not null)
                {
                    // Unlike RunWindows, this raises the signal while still holding the lock, and
                    // only when a window was returned.
                    _desktopLayoutChangedSignal.OnNext(Unit.Default);
                }

                return windowToRun;
            }
        }

        public void RunWindows(UiKey[] windowIds)
        {
            lock (_windowAccessMapSync)
            {
                foreach (var windowId in windowIds)
                {
                    RunWindowNoLock(windowId);
                }
            }

            // Raised once for the whole batch, even when none of the ids were found.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        /// <summary>
        /// Caller must hold _windowAccessMapSync. An existing running item is returned unchanged;
        /// otherwise a running item is created from MakeCopy of the saved one, and null is returned
        /// for unknown ids or windows with no saved state.
        /// </summary>
        private WindowLayoutItem RunWindowNoLock(UiKey windowId)
        {
            Log.Debug($"RunWindowNoLock, window Id: {windowId}");
            if (!_storableWindows.TryGetValue(windowId, out var window))
            {
                Log.Warn($"Cannot find unknown window: [id: {windowId};]");
                return null;
            }

            if (window.Running is null)
            {
                Log.Debug($"Running for {windowId} is null, copying from Saved");
                if (window.Saved is null)
                {
                    Log.Warn($"Cannot find unknown window: [id: {windowId};]");
                    return null;
                }

                var windowToRun = window.Saved.MakeCopy();
                // Clears the unloaded flag and timestamp on the new running item so it is not
                // marked unloaded while it runs.
                windowToRun.Dto.IsUnloaded = false;
                windowToRun.Dto.UnloadedOnEpochTimestamp = null;
                window.Running = windowToRun;
            }

            return window.Running;
        }

        public WindowLayoutItem GetWindowToRun(UiKey windowId)
        {
            // Locks only the per-window object from GetWindowAccess, not the map lock, and only
            // reads: Running is preferred over Saved and nothing is created.
            lock (GetWindowAccess(windowId))
            {
                if (!_storableWindows.TryGetValue(windowId, out var storableWindow) || (storableWindow.Saved is null && storableWindow.Running is null))
                {
                    Log.Warn($"Cannot find unknown window: [id: {windowId};]");
                    return null;
                }

                return storableWindow.Running ?? storableWindow.Saved;
            }
        }

        /// <summary>
        /// Caller must hold the map lock. Saving works only for a running window: the running item
        /// is rebuilt from the incoming data, and Saved is then set from it, so both states match
        /// after the call; null otherwise.
        /// </summary>
        private StorableWindow UpdateSavedWindowNoLock(WindowLayoutData wli)
        {
            WindowDto wDto = wli.WindowDto;
            UiKey windowId = wDto.WindowId;
            if (!_storableWindows.TryGetValue(windowId, out var window))
            {
                Log.Warn($"Cannot save unknown window: [id: {windowId}, title: {wDto.Title}]");
                return null;
            }

            if (window.Running is not null)
            {
                // Builds the inner layout from the incoming data together with the current running
                // item, before that item is replaced.
                var innerLayout = _innerLayoutExtractor.ExtractWindowLayout(wli, window.Running);

                // The new DTO, inner layout and UTC timestamp come from this save, while the app
                // key, context and tag mappings carry over from the previous running item.
                window.Running = new WindowLayoutItem
                {
                    Dto = wDto,
                    AreaToInnerLayoutMapping = innerLayout,
                    AreaToAppKeyMapping = window.Running.AreaToAppKeyMapping,
                    AreaToContextsMapping = window.Running.AreaToContextsMapping,
                    AreaToTagsMapping = window.Running.AreaToTagsMapping,
                    UpdatedOn = DateTime.UtcNow
                };

                window.Saved = window.Running.MakeCopy();
                return window;
            }

            Log.Warn($"Attempt to save window: [id: {windowId}, title: {wDto.Title}], that is not registered as running");
            return null;
        }

        public async Task<StorableWindow[]> LoadAllWindows()
        {
            var windows = await _storableWindowRepository.LoadAll();
            UiKey[] changedSavedWindowIds;
            UiKey[] changedRunningWindowIds;
            StorableWindow[] resultWindows;

            lock (_windowAccessMapSync)
            {
                foreach (var item in windows)
                {
                    var windowKey = UiKey.Create(item.Key);
                    // Repository entries overwrite map entries with the same key, and map entries
                    // absent from the repository are kept.
                    _storableWindows[windowKey] = item.Value;
                }

                // This snapshot is what both deduplicators, the later write-back filters and the
                // return value use.
                resultWindows = _storableWindows.Values.ToArray();

                Log.Info("Fixing possible duplicates in saved and running windows");
                changedSavedWindowIds = _layoutDeduplicator.FixPossibleSavedWindowsDuplicates(resultWindows);
                changedRunningWindowIds = _layoutDeduplicator.FixPossibleRunningWindowsDuplicates(resultWindows);
                _desktopLayoutChangedSignal.OnNext(Unit.Default);
            }

            // Migrations run after the lock is released; their changed ids are merged with the
            // deduplicators' so each window is written back only once.
            var migratedSaved = await MigrateApplicationsInSavedWindows();
            var migratedRunning = await MigrateApplicationsInRunningWindows();
            changedRunningWindowIds = JoinArrays(changedRunningWindowIds, migratedRunning);
            changedSavedWindowIds = JoinArrays(changedSavedWindowIds, migratedSaved);

            if (changedSavedWindowIds.Any())
            {
                Log.Info($"Found {changedSavedWindowIds.Length} saved windows with tab duplicates or migrations. Saving these updated windows to repository");
                Log.Info($"Coerced windows: {string.Join(", ", changedSavedWindowIds)}");
                // Only saved windows whose window id was reported as changed are bulk-saved;
                // running ones go through BulkUpdateRunning below.
                var changedWindows = resultWindows.Where(w => w.Saved?.Dto != null && changedSavedWindowIds.Contains(w.Saved.Dto.WindowId));
                await _storableWindowRepository.BulkSave(changedWindows);
            }
            
            if (changedRunningWindowIds.Any())
            {
                Log.Info($"Found {changedRunningWindowIds.Length} running windows with tab duplicates or migrations. Saving these updated windows to repository");
                Log.Info($"Coerced windows: {string.Join(", ", changedRunningWindowIds)}");
                var changedWindows = resultWindows
                    .Where(w => w.Running?.Dto != null && changedRunningWindowIds.Contains(w.Running.Dto.WindowId));
                await _storableWindowRepository.BulkUpdateRunning(changedWindows);
            }
            
            return resultWindows;
        }

        public async Task<WindowLayoutItem[]> GetRunningWindows()
        {
            // Goes through a full repository load, with its deduplication and write-back, on every
            // call.
            var windows = await LoadAllWindows();
            return windows
                .Where(w => w.Running is not null)
                .Select(w => w.Running)
                .ToArray();
        }

        /// <summary>
        /// Joins two arrays omitting duplicates. Comparable by value type T.
        /// </summary>
        /// <param name="first">First array.</param>
        /// <param name="second">Second array.</param>
        /// <typeparam name="T">Type T.</typeparam>
        private T[] JoinArrays<T>(T[] first, T[] second)
        {
            // When either side is empty the other array is returned as is, without removing
            // duplicates. Otherwise, for example, [a,b] and [b,c] give a, b, c in hash-set order.
            if (first is null || !first.Any())
            {
                return second;
            }

            if (second is null || !second.Any())
            {
                return first;
            }
            
            var joined = first.ToHashSet();
            joined.UnionWith(second);

            return joined.ToArray();
        }

        public async Task DeleteAllRunningWindows()
        {
            IEnumerable<UiKey> ids;
            lock (_windowAccessMapSync)
            {
                // The ids are captured before Running is cleared, because the repository delete
                // below needs them.
                ids = _storableWindows
                    .Where(kvp => kvp.Value.Running is not null)
                    .Select(kvp => kvp.Key)
                    .ToArray();

                // Removal is deferred to a second loop because removing dictionary entries while
                // enumerating Keys would throw.
                var removedIds = new List<UiKey>();
                foreach (var id in _storableWindows.Keys)
                {
                    var window = _storableWindows[id];

                    // Closed-tab events fire for every running window before its running state is
                    // dropped.
                    if (window.Running is not null) FireClosedTabEvents(window.Running);
                    window.Running = null;
                    // A window left with neither saved nor running state is removed from both the
                    // window map and the access map.
                    if (window.Running is null && window.Saved is null)
                    {
                        removedIds.Add(id);
                    }
                }

                foreach (var id in removedIds)
                {
                    _windowIdToWindowAccessMap.Remove(id);
                    _storableWindows.Remove(id);
                    Log.Info($"Window: [id: {id}] is empty and removed from storable windows collection");
                }
            }

            // Raised after the lock is released, before the repository delete is awaited.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            await _storableWindowRepository.BulkDeleteRunning(ids);
        }

        public string[] GetAppKeysByAreasIds(IEnumerable<string> areaIds)
        {
            lock (_windowAccessMapSync)
            {
                // Merges the area-to-app-key mappings of all running windows. If the same area
                // appears in several windows, GroupBy keeps the first entry.
                return _storableWindows.Values
                    .Where(w => w.Running is not null)
                    .SelectMany(w => w.Running.AreaToAppKeyMapping)
                    .GroupBy(kvp => kvp.Key)
                    .ToDictionary(g => g.Key.ToString(), g => g.First().Value)
                    .GetDictionarySubset(areaIds)
                    .Values
                    .Distinct()
                    .ToArray();
            }
        }
        
        public string[] GetAllRunningAppKeys()
        {
            lock (_windowAccessMapSync)
            {
                // Returns each app key once, however many running areas or windows use it.
                return _storableWindows.Values
                    .Where(w => w.Running is not null)
                    .SelectMany(w => w.Running.AreaToAppKeyMapping.Values)
                    .Distinct()
                    .ToArray();
            }
        }
    }
}
