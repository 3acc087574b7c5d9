/*
 * Handles property changes reported for running windows and tabs, turns running or saved windows
 * into layout items, checks running state against saved state, and carries out tab docking between
 * windows. Updates to a window's running DTO go through WindowPropertyChanged under the per-window
 * lock from GetWindowAccess, while whole-map queries and docking take _windowAccessMapSync.
 * Translation builds a fresh item from the live DTO plus the local area mappings, narrowed by the
 * live tab area ids. Most changes end by pushing a Unit onto _desktopLayoutChangedSignal outside
 * any lock. Docking then schedules closing the docked window, saving its regenerated saved state
 * and sending analytics on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    internal partial class WindowsLayoutController : IWindowsLayoutController, IPerWindowLayoutStreamProvider, IWindowEventsStreamProvider,
                                                     IRunningTabClosedStreamProvider, IMissingAreaToAppKeyMappingDetector, IDisposable
    {
        /// <summary>
        /// Lets void update actions use the bool-returning overload; such an action always counts
        /// as a change, so the signal fires whenever the window is found with a running DTO.
        /// </summary>
        private bool WindowPropertyChanged(UiKey windowId, Action<WindowDto> updateAction)
            => WindowPropertyChanged(windowId, w =>
            {
                updateAction(w);
                return true;
            });

        /// <summary>
        /// Applies updateFunc to the running DTO while holding that window's lock. Returns false
        /// without signalling when the window is unknown, has no running state, or the function
        /// reports no change; otherwise the layout-changed signal fires after the lock is released.
        /// </summary>
        private bool WindowPropertyChanged(UiKey windowId, Func<WindowDto, bool> updateFunc)
        {
            lock (GetWindowAccess(windowId))
            {
                // The null-conditional chain covers a missing key, a null entry, a null Running
                // and a null Dto alike.
                if (!_storableWindows.TryGetValue(windowId, out var storable) || storable?.Running?.Dto == null)
                {
                    Log.Warn($"Cannot find unknown window: [id: {windowId}]");
                    return false;
                }

                if (!updateFunc(storable.Running.Dto))
                    return false;
            }

            // Raised after leaving the lock, so code reached through OnNext does not run while
            // this window's lock is held.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            return true;
        }

        /// <summary>
        /// Looks up the tab inside the window update, so the tab change happens under the same
        /// window lock; a missing tab makes the inner function return false, which suppresses the
        /// signal.
        /// </summary>
        private bool TabPropertyChanged(UiKey windowId, UiKey tabId, Action<TabDto> updateAction)
            => WindowPropertyChanged(windowId, window =>
            {
                // Only the first tab with a matching AreaId is updated.
                var tab = window.GetTabs().FirstOrDefault(t => t.AreaId == tabId);
                if (tab == null)
                {
                    Log.Warn($"Cannot find unknown tabId: [id: {tabId}; window: {window.Title}]");
                    return false;
                }

                updateAction(tab);
                return true;
            });

        /// <summary>
        /// The bool result is discarded, so an unknown window is only logged and the caller cannot
        /// tell.
        /// </summary>
        public void WindowTitleChanged(UiKey windowId, string newTitle)
            => WindowPropertyChanged(windowId, window => window.Title = newTitle);

        public void TabTitleChanged(UiKey windowId, UiKey tabId, string newTitle)
            => TabPropertyChanged(windowId, tabId, tab => tab.Title = newTitle);

        public void WindowActiveChanged(UiKey windowId, bool isActive)
            => WindowPropertyChanged(windowId, window => window.IsActive = isActive);

        /// <summary>
        /// Unlike the title handlers, tells the caller whether the tab was found and updated.
        /// </summary>
        public bool TabActiveChanged(UiKey windowId, UiKey tabId, bool isActive)
            => TabPropertyChanged(windowId, tabId, tab => tab.IsActive = isActive);

        public bool WindowStateChanged(UiKey windowId, WindowState windowState)
            => WindowPropertyChanged(windowId, window => window.WindowState = windowState);

        /// <summary>
        /// The array argument is not read; the method only raises the layout-changed signal.
        /// </summary>
        public void RunningLayoutChanged(WindowDto[] runningWindows)
        {
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        /// <summary>
        /// Translates each window on the thread pool under its own window lock, using running state
        /// as the local reference and falling back to saved state. Windows with no map entry, or
        /// with neither state, translate to null and are filtered out.
        /// </summary>
        public async Task<IEnumerable<WindowLayoutItem>> TranslateRunningWindows(IEnumerable<WindowLayoutData> runningWindows)
        {
            var translateTasks = runningWindows.Select(wl =>
                                                           TaskHelper.ScheduleOnThreadPool(() =>
                                                           {
                                                               var windowId = wl.WindowDto.WindowId;
                                                               lock (GetWindowAccess(windowId))
                                                               {
                                                                   // Running wins when both exist; an entry with only
                                                                   // Saved set yields the saved item.
                                                                   var savedOrRunningState = _storableWindows.ContainsKey(windowId)
                                                                       ? _storableWindows[windowId].Running ?? _storableWindows[windowId].Saved
                                                                       : null;
                                                                   return TranslateWindow(wl, savedOrRunningState);
                                                               }
                                                           }));

            // Raised as soon as the translation tasks are created, before they are awaited.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);

            // Task.WhenAll keeps input order, and an exception from any translation propagates
            // from this await.
            var windows = await Task.WhenAll(translateTasks);
            return windows.Where(wli => wli != null);
        }

        /// <summary>
        /// The returned item takes its Dto from the live window and its area mappings from the
        /// local state, each passed through GetDictionarySubset with the set of live tab area ids
        /// as strings; the inner layout comes from the extractor given both states. A null local
        /// state logs a warning and yields null.
        /// </summary>
        private WindowLayoutItem TranslateWindow(WindowLayoutData actualWindowState, WindowLayoutItem localWindowState)
        {
            var actualWindow = actualWindowState.WindowDto;
            if (localWindowState == null)
            {
                Log.Warn($"Cannot translate window: [id: {actualWindow.WindowId} - title: {actualWindow.Title}], because it is not exists");
                return null;
            }

            // Calculate actual areaTags
            var actualAreaTags = actualWindow.GetTabs().Select(tab => tab.AreaId.ToString()).ToHashSet();

            // UpdatedOn is the time of translation, taken anew on every call.
            return new WindowLayoutItem
            {
                AreaToContextsMapping = localWindowState.AreaToContextsMapping.GetDictionarySubset(actualAreaTags),
                AreaToTagsMapping = localWindowState.AreaToTagsMapping.GetDictionarySubset(actualAreaTags),
                AreaToAppKeyMapping = localWindowState.AreaToAppKeyMapping.GetDictionarySubset(actualAreaTags),
                AreaToInnerLayoutMapping = _innerLayoutExtractor.ExtractWindowLayout(actualWindowState, localWindowState),
                Dto = actualWindow,
                UpdatedOn = DateTime.UtcNow,
            };
        }

        /// <summary>
        /// Unlike TranslateRunningWindows, the reference state comes from the repository for the
        /// given layout, not from the in-memory map, and translation runs on the calling thread.
        /// The Select is lazy, so TranslateWindow runs each time the returned sequence is
        /// enumerated.
        /// </summary>
        public async Task<IEnumerable<WindowLayoutItem>> TranslateSavedLayoutWindows(WindowLayoutData[] windows, UiKey layoutId)
        {
            var windowsIds = windows.Select(w => w.WindowDto.WindowId.ToString()).ToArray();

            // Get saved windows state
            IEnumerable<WindowLayoutItem> savedWindows = await GetSavedLayoutWindows(layoutId, windowsIds);
            // ToDictionary throws if the loaded saved windows contain a duplicate WindowId.
            Dictionary<UiKey, WindowLayoutItem> savedWindowsDictionary = savedWindows.ToDictionary(w => w.Dto.WindowId, w => w);

            // Actualize saved movedWindow state to running state
            var actuals = windows.Select(wl =>
            {
                var windowId = wl.WindowDto.WindowId;
                var localWindowState = savedWindowsDictionary.ContainsKey(windowId)
                    ? savedWindowsDictionary[windowId]
                    : null;

                return TranslateWindow(wl, localWindowState);
            });

            return actuals.Where(wli => wli != null);
        }

        /// <summary>
        /// Snapshots into an array under the map lock so the caller can enumerate without it;
        /// filter only sees non-null saved items and is invoked while the lock is held.
        /// </summary>
        public IEnumerable<WindowLayoutItem> GetSavedWindows(Predicate<WindowLayoutItem> filter)
        {
            lock (_windowAccessMapSync)
            {
                var storableWindows = _storableWindows
                    .Values.Where(sw => sw.Saved != null)
                    .Where(sw => filter(sw.Saved))
                    .Select(sw => sw.Saved);

                return storableWindows.ToArray();
            }
        }

        /// <summary>
        /// Entries without saved state are dropped; the result stays lazy over the loaded
        /// dictionary's values.
        /// </summary>
        public async Task<IEnumerable<WindowLayoutItem>> GetSavedLayoutWindows(UiKey layoutId, string[] windowsIds)
        {
            // Load saved movedWindow layout
            return
                (await _storableWindowRepository.LoadSavedLayoutWindows(layoutId, windowsIds))
                .Values
                .Select(w => w.Saved)
                .Where(w => w != null);
        }

        /// <summary>
        /// Returns true at the first window with unsaved changes. A window that is unknown or lacks
        /// running state ends the whole check with false, or throws when FailDockingAsserts is set,
        /// so later windows are not examined.
        /// </summary>
        public bool AreSavedWindowsLayoutsChanged(WindowLayoutData[] runningWindowsStates)
        {
            lock (_windowAccessMapSync)
            {
                foreach (var windowState in runningWindowsStates)
                {
                    _storableWindows.TryGetValue(windowState.WindowDto.WindowId, out var window);
                    // savedState may be null here and is passed to the detector as is.
                    var savedState = window?.Saved;
                    if (window?.Running == null)
                    {
                        Log.Warn($"Cannot determine changes for unknown storable windowId: {windowState.WindowDto.WindowId}");
                        if (_commandLineArguments.FailDockingAsserts)
                            throw new InvalidOperationException("Cannot close unknown window");
                        return false;
                    }

                    if (_layoutChangeDetector.HasWindowLayoutUnsavedChanges(savedState, windowState, window.Running))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the current layout, collects the in-memory saved items for its window keys,
        /// translates the running windows against in-memory state and lets the dispatcher compare
        /// both lists. Keys with no map entry or no saved state are skipped.
        /// </summary>
        public async Task<bool> IsRunningLayoutNeedToBeSaved(WindowLayoutData[] runningWindows)
        {
            var currentLayout = await _layoutRepository.LoadCurrentLayout();

            IEnumerable<WindowLayoutItem> savedLayoutWindows;
            lock (_windowAccessMapSync)
            {
                // ToArray materialises inside the lock; a deferred query would read the map only
                // after the lock is released.
                savedLayoutWindows =
                    currentLayout.WindowKeys
                                 .Select(key =>
                                 {
                                     if (_storableWindows.ContainsKey(key))
                                         return _storableWindows[key].Saved;

                                     return null;
                                 }).Where(window => window != null).ToArray();
            }

            // This call also raises the layout-changed signal.
            WindowLayoutItem[] actualizedRunningWindows = (await TranslateRunningWindows(runningWindows)).ToArray();
            bool isRunningLayoutNotEqual = _runningLayoutDispatcher.IsRunningLayoutChanged(actualizedRunningWindows, savedLayoutWindows);
            Log.InfoFormat("Is running layout changed against saved one? The answer is {0}", isRunningLayoutNotEqual ? "Yes" : "No");
            return isRunningLayoutNotEqual;
        }

        /// <summary>
        /// Moves tabs from the docked window into the target under the map lock. An invalid
        /// movement leads to a layout repair from the running DTOs instead. If the target already
        /// holds every moved tab, only its Dto and timestamp are refreshed, with no signal, close
        /// or analytics.
        /// </summary>
        public void DockWindow(WindowDto[] allRunningWindowDtos, UiKey dockedWindowId, UiKey targetWindowId, UiKey[] movedTabIds)
        {
            WindowLayoutItem coercedWindow;
            WindowLayoutItem dockedWindow;

            Log.Info($"Executing docking action. SourceWindowId: '{dockedWindowId}', TargetWindowId: '{targetWindowId}', MovedTabIds: {string.Join(";", movedTabIds)}");

            // May be null when the target is not among the running DTOs; the validity check
            // receives it as is.
            var targetWindowDto = allRunningWindowDtos.FirstOrDefault(w => w.WindowId == targetWindowId);

            lock (_windowAccessMapSync)
            {
                if (!IsDockingTabsMovementValid(dockedWindowId, targetWindowDto, movedTabIds))
                {
                    RepairLayout(allRunningWindowDtos, "docking action");
                    return;
                }

                // Get actual targetWindow state
                WindowLayoutItem targetWindow = GetWindowRunningLayoutNoLock(targetWindowId);

                var targetWindowTabIds = GetWindowTabIds(targetWindow).ToHashSet();
                // Example: moving {t1, t2} into a target holding {t1, t2, t3} counts as already
                // done, while a target missing t2 gets the full move. An empty movedTabIds also
                // passes this check.
                if (movedTabIds.All(id => targetWindowTabIds.Contains(id)))
                {
                    Log.Info("Tabs has already moved. Updating window dto");
                    // Update window position & size
                    targetWindow.Dto = targetWindowDto;
                    targetWindow.UpdatedOn = DateTime.UtcNow;
                    return;
                }

                // Get actual dockedWindow state
                dockedWindow = GetWindowRunningLayoutNoLock(dockedWindowId);
                // Ids are turned into strings for CopyTabsToWindow.
                var movedTabsIds = movedTabIds.Select(id => id.ToString()).ToHashSet();

                // Move movedWindow tabs to target window
                Log.Info($"Moving tabs from window '{dockedWindowId}' to '{targetWindowId}'");
                CopyTabsToWindow(dockedWindow, targetWindow, targetWindowDto, movedTabsIds);

                // Remove movedWindow window
                Log.Info($"Removing docked window. WindowId: '{dockedWindowId}'");

                // Generate new windowTabsIds after moving some windows away from old window. Prevent stale effects.
                coercedWindow = _layoutDeduplicator.RegenerateWindowTabsIds(_storableWindows[dockedWindowId].Saved);
            }

            _desktopLayoutChangedSignal.OnNext(Unit.Default);

            // Fire-and-forget: failures are logged with the given message and never reach the
            // caller. The saved update runs only after the close completes and is skipped when
            // regeneration returned null.
            TaskHelper.IgnoreAwait(
                TaskHelper
                    .ScheduleOnThreadPool(async () =>
                    {
                        await CloseAndDiscardWindowInternal(dockedWindowId);

                        if (coercedWindow != null)
                        {
                            await _storableWindowRepository.UpdateSaved(coercedWindow);
                        }
                    }),
                Log,
                $"Failed to remove window '{dockedWindowId}' from running on dock window");

            // Send analytics: 'Added To A Complex View' for each moved app
            TaskHelper.IgnoreAwait(
                TaskHelper
                    .ScheduleOnThreadPool(() =>
                    {
                        // Sends one event per app key in the docked window's area mapping, read on
                        // the thread pool after the lock has been released.
                        foreach (var appKey in dockedWindow.AreaToAppKeyMapping.Values)
                            SendAppAnalytics(appKey, "Added To A Complex View");
                    }),
                Log,
                $"Failed to send analytics after tabs dropped in");
        }
    }
}
