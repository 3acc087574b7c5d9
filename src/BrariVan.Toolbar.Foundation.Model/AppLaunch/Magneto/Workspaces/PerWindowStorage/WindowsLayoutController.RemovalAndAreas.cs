using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Workspaces;
using Common.Logging;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    internal partial class WindowsLayoutController :
        IWindowsLayoutController,
        IPerWindowLayoutStreamProvider,
        IWindowEventsStreamProvider,
        IRunningTabClosedStreamProvider,
        IMissingAreaToAppKeyMappingDetector,
        IDisposable
    {
        /// <summary>
        /// Reports whether two layout items match on everything except active status, size,
        /// location and the area-to-context and area-to-tag mappings. When they do match, it also
        /// reports which of those two mappings differ. Active status, size and location are never
        /// compared here.
        /// </summary>
        private bool IsWindowBaseEqual(WindowLayoutItem? a, WindowLayoutItem? b, out bool contextIdChanged, out bool tagsChanged)
        {
            var fullModeFlags = CompareLayoutMode.CompareActiveStatus | CompareLayoutMode.CompareSize | CompareLayoutMode.CompareLocation | CompareLayoutMode.CompareAreaToContextIdsMapping | CompareLayoutMode.CompareAreaToTagsMapping;
            // Keeps every flag bit within the low 24 bits except the five in fullModeFlags, so the
            // base comparison covers all remaining aspects.
            var baseModeFlags = (CompareLayoutMode)(0xFFFFFF & ~((int)fullModeFlags));

            // On a base mismatch both out flags are forced to false, so callers must read them
            // only when the method returns true.
            if (!_layoutComparerFactory.CreateWindowLayoutItemComparer(baseModeFlags).Equals(a, b))
            {
                contextIdChanged = false;
                tagsChanged = false;
                return false;
            }

            // The base aspects are already known to be equal at this point. Adding exactly one
            // mapping flag therefore means any inequality comes from the context-id mapping alone.
            var equalityComparer = _layoutComparerFactory.CreateWindowLayoutItemComparer(baseModeFlags | CompareLayoutMode.CompareAreaToContextIdsMapping);
            contextIdChanged = !equalityComparer.Equals(a, b);

            // Same technique as above, isolating the area-to-tags mapping.
            var tagsComparer = _layoutComparerFactory.CreateWindowLayoutItemComparer(baseModeFlags | CompareLayoutMode.CompareAreaToTagsMapping);
            tagsChanged = !tagsComparer.Equals(a, b);

            return true;
        }


        
        /// <summary>
        /// Turns a window's running state into a saved, unloaded snapshot under that window's own
        /// lock, then notifies listeners and persists the change. An unknown window returns early,
        /// before any signal or repository call.
        /// </summary>
        public async Task CloseAndSaveWindow(WindowLayoutData updatedLayout)
        {
            StorableWindow? windowToClose;
            lock (GetWindowAccess(updatedLayout.WindowDto.WindowId))
            {
                if (!_storableWindows.TryGetValue(updatedLayout.WindowDto.WindowId, out windowToClose))
                {
                    Log.Warn($"Cannot close unknown window: [id: {updatedLayout.WindowDto.WindowId}; title: {updatedLayout.WindowDto.Title}]");
                    return;
                }

                if (windowToClose.Running != null)
                {
                    windowToClose.Running.DefaultLayouts = new Dictionary<string, string>();

                    IDictionary<string, string?> areaToInnerLayoutMapping = _innerLayoutExtractor.ExtractWindowLayout(updatedLayout, windowToClose.Running);
                    // The DTO is marked unloaded with the current Unix time before it is placed
                    // into the saved item, so the persisted snapshot carries this unload state.
                    updatedLayout.WindowDto.IsUnloaded = true;
                    updatedLayout.WindowDto.UnloadedOnEpochTimestamp = DateTimeUnixTime.GetCurrentUnixTime();

                    windowToClose.Saved = new WindowLayoutItem
                    {
                        Dto = updatedLayout.WindowDto,
                        AreaToInnerLayoutMapping = areaToInnerLayoutMapping,
                        AreaToAppKeyMapping = windowToClose.Running.AreaToAppKeyMapping,
                        AreaToContextsMapping = windowToClose.Running.AreaToContextsMapping,
                        AreaToTagsMapping = windowToClose.Running.AreaToTagsMapping,
                        UpdatedOn = DateTime.UtcNow
                    };

                    // Closed-tab events are raised while the per-window lock is still held.
                    FireClosedTabEvents(windowToClose.Running);
                }
                else
                {
                    Log.Warn($"Attempt to close window: [id: {updatedLayout.WindowDto.WindowId}, title: {updatedLayout.WindowDto.Title}], that is not registered as running");
                }
                // Clearing Running keeps the entry in _storableWindows as a saved-only window.
                // That excludes it from GetAllRunningWindowsIds and makes later RemoveTab calls
                // only log a warning.
                windowToClose.Running = null;
            }
            // Signals fire after the lock is released, and before the repository writes complete.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            _windowEventFiredSignal.OnNext(new WindowEventStreamUnit(updatedLayout.WindowDto.WindowId.ToString(), WindowEventType.Closed));

            // The running record is deleted before the saved snapshot is written.
            await _storableWindowRepository.DeleteRunning(updatedLayout.WindowDto.WindowId);
            await _storableWindowRepository.Save(windowToClose);
        }


        public async Task RemoveWindow(UiKey windowId)
        {
            bool removed;

            // Takes the map-wide lock rather than a per-window lock, because the window's lock
            // entry itself is removed here.
            lock (_windowAccessMapSync)
            {
                // True only if the key exists and Remove succeeds. The out value win is used below
                // only in that case.
                removed = _storableWindows.TryGetValue(windowId, out var win) 
                    && _storableWindows.Remove(windowId);

                if (!removed)
                {
                    Log.Warn($"Cannot remove unknown window: [id: {windowId}]");
                }
                else
                {
                    _windowIdToWindowAccessMap.Remove(windowId);

                    if (win!.Running != null)
                    {
                        FireClosedTabEvents(win.Running);
                    }
                }
            }
            // The layout-changed signal is raised even when nothing was removed.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);

            if(removed)
            {
                await _storableWindowRepository.Delete(windowId);

                var savedLayout = await _layoutRepository.LoadCurrentLayout();

                // The saved layout is rewritten only if it references this window. For example,
                // keys [A, B, C] with windowId B are saved as [A, C].
                if (savedLayout.WindowKeys.Contains(windowId))
                {
                    var updatedWindowIds = savedLayout
                        .WindowKeys
                        .Where(id => id != windowId)
                        .ToArray();

                    await _layoutRepository.UpdateSavedLayout(updatedWindowIds);
                }
            }
        }


        public async Task RemoveWindows(UiKey[] windowIds)
        {
            StorableWindow[] removedWindows;
            lock (_windowAccessMapSync)
            {
                // Ids that are not present yield null and are filtered out, without the warning
                // that RemoveWindow logs.
                removedWindows = windowIds
                    .Select(wid =>
                    {
                        bool removed = _storableWindows.TryGetValue(wid, out var win) && _storableWindows.Remove(wid);

                        if (removed)
                        {
                            _windowIdToWindowAccessMap.Remove(wid);

                            if (win!.Running != null)
                            {
                                FireClosedTabEvents(win.Running);
                            }
                        }

                        return removed
                            ? win
                            : null;
                    })
                    .Where(sw => sw != null)
                    .ToArray();
            }
            _desktopLayoutChangedSignal.OnNext(Unit.Default);

            if (removedWindows.Any())
            {
                // Once at least one window was removed, every requested id is passed to
                // BulkDelete, including ids that were not in memory.
                await _storableWindowRepository.BulkDelete(windowIds);

                var removedWindowIdSearchable = new HashSet<UiKey>(windowIds);

                var savedLayout = await _layoutRepository.LoadCurrentLayout();

                // Unlike RemoveWindow, the saved layout is rewritten unconditionally. For example,
                // removing {A, B} from [A, C, D] saves [C, D], and a layout containing none of the
                // ids is saved unchanged.
                var updatedWindowIds = savedLayout
                    .WindowKeys
                    .Where(wid => !removedWindowIdSearchable.Contains(wid))
                    .ToArray();

                await _layoutRepository.UpdateSavedLayout(updatedWindowIds);
            }
        }


        public UiKey[] GetAllRunningWindowsIds()
        {
            // Returns a snapshot array built under the lock, so later changes to the map do not
            // affect it.
            lock (_windowAccessMapSync)
            {
                return
                    _storableWindows
                        .Where(kvp => kvp.Value.Running != null)
                        .Select(kvp => kvp.Key)
                        .ToArray();
            }
        }


        public void RemoveTab(UiKey windowId, UiKey tabId)
        {
            lock (GetWindowAccess(windowId))
            {

                // A missing window yields null, which falls into the warning branch below.
                StorableWindow? win = _storableWindows
                    .GetValueOrPredefined(windowId, null);

                if (win?.Running != null)
                {
                    string tabIdString = tabId.ToString();

                    // The app key is read before removal so that the closed-tab event can carry
                    // it. The event fires only when a mapping existed for this tab.
                    bool removedAppKeyMappingForTab = win.Running.AreaToAppKeyMapping.TryGetValue(tabIdString, out string? appKey)
                        && win.Running.AreaToAppKeyMapping.Remove(tabIdString);

                    // The remaining per-tab mappings are dropped whether or not an app key was
                    // mapped.
                    win.Running.AreaToInnerLayoutMapping.Remove(tabIdString);
                    win.Running.AreaToContextsMapping.Remove(tabIdString);
                    win.Running.AreaToTagsMapping.Remove(tabIdString);

                    if(removedAppKeyMappingForTab)
                    {
                        _runningTabClosedSubject.OnNext(new RunningTabClosedEvent(tabId, appKey!));
                    }

                    // A visitor built with a one-element set containing tabId is passed to the
                    // DTO's parts holder.
                    RemoveTabsFromWindowVisitor removeTabVisitor = new RemoveTabsFromWindowVisitor(Enumerable.Repeat(tabId, 1).ToHashSet());
                    win.Running.Dto.PartsHolder.Accept(removeTabVisitor);
                }
                else
                {
                    Log.Warn($"Cannot remove tab {tabId} from unknown window {windowId}");
                }
            }
            // Raised even when the window was unknown and nothing changed.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        public void AddAreaToWindow(UiKey windowId, WindowDto updatedWindowLayout, UiKey areaId, string appKey)
        {
            // Uses the map-wide lock because an unknown window id leads to registering a new
            // window.
            lock (_windowAccessMapSync)
            {
                if (!_storableWindows.TryGetValue(windowId, out var win))
                {
                    Log.Warn($"Window is not found -> area was opened in new window. Registering new window in storage");

                    // An empty or null appKey produces an empty mapping. Otherwise the mapping
                    // holds a single entry from areaId to appKey.
                    var storableWindow = new WindowLayoutItem
                    {
                        Dto = updatedWindowLayout,
                        AreaToAppKeyMapping = string.IsNullOrEmpty(appKey)
                            ? new Dictionary<string, string>()
                            : new Dictionary<string, string>
                            {
                                [areaId.ToString()] = appKey
                            }
                    };

                    // The NoLock variant is called while _windowAccessMapSync is already held by
                    // this method.
                    RegisterNewWindowNoLock(storableWindow);
                }
                else if (win.Running == null)
                {
                    // Returning here also skips the layout-changed signal.
                    Log.Warn($"Cannot add tab to not running window");
                    return;
                }
                else
                {
                    win.Running.Dto = updatedWindowLayout;
                    if (!string.IsNullOrEmpty(appKey))
                    {
                        // Add, unlike the indexer used in PopulateAreaWithApp, fails on an area id
                        // that is already mapped.
                        win.Running.AreaToAppKeyMapping.Add(areaId.ToString(), appKey);
                    }
                }
            }
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        public void PopulateAreaWithApp(UiKey areaId, string appKey)
        {
            Log.Info($"Populate Area {areaId} with app '{appKey}'");
            lock (_windowAccessMapSync)
            {
                // Selects the first running window whose DTO tabs include areaId, building a fresh
                // set of area ids for each window. If several windows contain the area,
                // enumeration order decides which one is chosen.
                var window = _storableWindows
                    .Where(kvp => kvp.Value.Running?.Dto != null)
                    .Where(kvp => kvp
                        .Value
                        .Running!
                        .Dto
                        .GetTabs()
                        .Select(t => t.AreaId)
                        .ToHashSet()
                        .Contains(areaId))
                    .Select(kvp => kvp.Value)
                    .FirstOrDefault();
                if (window != null)
                {
                    // The indexer overwrites any existing app key for the area.
                    window.Running!.AreaToAppKeyMapping[areaId.ToString()] = appKey;
                }
                else
                {
                    Log.Warn($"Cannot find corresponding window for areaId={areaId} with appKey={appKey}");
                }
            }
            // Raised even when no window contained the area.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        public void PopulateAreaWithContexts(UiKey areaId, System.Collections.Immutable.IImmutableSet<PlexusContextDto> contexts)
        {
            lock (_windowAccessMapSync)
            {
                var window = _storableWindows
                .Where(kvp => kvp.Value.Running?.Dto != null)
                .Where(kvp => kvp
                    .Value
                    .Running!
                    .Dto
                    .GetTabs()
                    .Select(t => t.AreaId)
                    .ToHashSet()
                    .Contains(areaId))
                .Select(kvp => kvp.Value)
                .FirstOrDefault();
                if (window != null)
                {
                    // The immutable set is converted to an array before being stored, replacing
                    // any contexts previously mapped to this area.
                    window.Running!.AreaToContextsMapping[areaId.ToString()] = contexts.ToArray();
                }
                else
                {
                    Log.Warn($"Cannot find corresponding window for areaId={areaId} with for populate context ids");
                }
            }
        }
    }
}
