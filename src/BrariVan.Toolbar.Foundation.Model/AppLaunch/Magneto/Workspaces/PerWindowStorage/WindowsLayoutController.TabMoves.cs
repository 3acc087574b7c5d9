/*
 * Checks and applies tab moves between windows in the stored per-window layouts.
 * MoveTabsBetweenWindows takes _windowAccessMapSync and runs IsTabsMovementBetweenWindowsValid,
 * which compares the incoming DTOs (the layout after the move) with the stored layouts (the layout
 * before it). If the check fails, it calls RepairLayout. Otherwise it merges the moved tabs'
 * mapping entries into the target, or builds and registers a new target window, then strips them
 * from the source and regenerates the source's tab ids. After the lock is released it raises the
 * layout-changed signal, persists the regenerated window and sends analytics in the background.
 * IsDockingTabsMovementValid applies the same kind of before/after check to a whole window docked
 * into another.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    internal partial class WindowsLayoutController : IWindowsLayoutController
    {
        /// <summary>
        /// Accepts two shapes of docking event. If every moved tab is already in the stored target,
        /// the event counts as applied and only the stored and incoming target sets must match. If
        /// none is there yet, the stored docked window's tabs must equal movedTabIds and the
        /// incoming target must equal stored target plus moved tabs. A partial overlap is rejected.
        /// </summary>
        private bool IsDockingTabsMovementValid(
            UiKey dockedWindowId, WindowDto targetWindowDto, UiKey[] movedTabIds)
        {
            // With this command-line flag set, the method returns false before any layout is
            // examined.
            if (_commandLineArguments.FailDockingAsserts)
            {
                Log.Warn("FailDockingAsserts option is set. Tab docking validation marked as failed");
                return false;
            }

            // The target must be a stored window before GetWindowRunningLayoutNoLock is called for
            // it.
            if (!_storableWindows.ContainsKey(targetWindowDto.WindowId))
            {
                LogDockingError("Target window was not found on docking event", dockedWindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }

            var targetWindowItem = GetWindowRunningLayoutNoLock(targetWindowDto.WindowId);
            var targetWindowTabIds = GetWindowTabIds(targetWindowItem).ToHashSet();
            // foldWindowTabIds is the target as the incoming DTO reports it after the dock;
            // targetWindowTabIds is the target as stored before it.
            var foldWindowTabIds = GetWindowTabIds(targetWindowDto).ToHashSet();

            // Example: stored target {a,b,c}, moved {c}, DTO {a,b,c} gives true, but DTO {a,b} is
            // a mismatch.
            if (movedTabIds.All(id => targetWindowTabIds.Contains(id)))
            {
                if (!targetWindowTabIds.SetEquals(foldWindowTabIds))
                {
                    LogDockingError("Window layout mismatch", dockedWindowId, targetWindowDto.WindowId, movedTabIds);
                    return false;
                }
                return true;
            }

            // Only some of the moved tabs are already in the target, so the layouts disagree.
            if (movedTabIds.Any(id => targetWindowTabIds.Contains(id)))
            {
                LogDockingError("Some tabs has already moved", dockedWindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }

            if (!_storableWindows.ContainsKey(dockedWindowId))
            {
                LogDockingError("Source window was not found on docking event", dockedWindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }

            var dockedWindowItem = GetWindowRunningLayoutNoLock(dockedWindowId);
            var dockedWindowTabIds = GetWindowTabIds(dockedWindowItem).ToHashSet();
            // The docked window must contribute all of its tabs. With stored source {c,d} and
            // moved {c}, validation fails here.
            if (!dockedWindowTabIds.SetEquals(movedTabIds))
            {
                LogDockingError("Window layout mismatch", dockedWindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }

            // Example: stored target {a,b}, moved {c}; the DTO must report exactly {a,b,c}.
            if (!foldWindowTabIds.SetEquals(targetWindowTabIds.Union(movedTabIds)))
            {
                LogDockingError("Window layout mismatch", dockedWindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }
            return true;
        }
        
        public void MoveTabsBetweenWindows(WindowDto[] allRunningWindowDtos, UiKey sourceWindowId, UiKey targetWindowId, UiKey[] movedTabIds)
        {
        	Log.Info($"Executing undocking action. SourceWindowId: '{sourceWindowId}', TargetWindowId: '{targetWindowId}', MovedTabIds: {String.Join(";", movedTabIds)}");
	        var sourceWindowDto = allRunningWindowDtos.FirstOrDefault(w => w.WindowId == sourceWindowId);
	        var targetWindowDto = allRunningWindowDtos.FirstOrDefault(w => w.WindowId == targetWindowId);

	        WindowLayoutItem coercedWindow;
	        WindowLayoutItem targetWindow;

	        // All reads and writes of _storableWindows happen inside this block; the background
	        // work after it uses only the captured coercedWindow and targetWindow.
	        lock (_windowAccessMapSync)
	        {
		        if (!IsTabsMovementBetweenWindowsValid(sourceWindowDto, targetWindowDto, movedTabIds))
		        {
			        // On an invalid move nothing is changed here and no change signal is raised;
			        // RepairLayout gets every running DTO instead.
			        RepairLayout(allRunningWindowDtos, "tabs movement");
			        return;
		        }

		        var sourceWindow = GetWindowRunningLayoutNoLock(sourceWindowId);

		        // A reorder within one window keeps the mappings as they are and swaps only the
		        // DTO. It returns before the signal and persistence steps.
		        if (sourceWindowId == targetWindowId)
		        {
			        Log.Info($"Moving tab inside window. Updating window dto");
			        sourceWindow.Dto = targetWindowDto;
			        sourceWindow.UpdatedOn = DateTime.UtcNow;
			        return;
		        }

		        // The area mapping dictionaries are keyed by the string form of the tab id.
		        var movedTabsStringIds = movedTabIds.Select(id => id.ToString()).ToHashSet();

		        // A known target receives the moved entries through a merge. An unknown target id
		        // becomes a new window built only from the moved subsets of the four source
		        // mappings.
		        if (_storableWindows.ContainsKey(targetWindowId))
		        {
			        targetWindow = GetWindowRunningLayoutNoLock(targetWindowId);
			        Log.Info($"Moving tabs from window '{sourceWindowId}' to '{targetWindowId}'");
			        CopyTabsToWindow(sourceWindow, targetWindow, targetWindowDto, movedTabsStringIds);
		        }
		        else
		        {
			        Log.Info($"Moving tabs from window '{sourceWindowId}' to new window '{targetWindowId}'");
			        var areaToAppKeyMapping = sourceWindow.AreaToAppKeyMapping.GetDictionarySubset(movedTabsStringIds);
			        var areaToInnerLayoutMapping = sourceWindow.AreaToInnerLayoutMapping.GetDictionarySubset(movedTabsStringIds);
			        var areaToContextsMapping = sourceWindow.AreaToContextsMapping.GetDictionarySubset(movedTabsStringIds);
			        var areaToTagsMapping = sourceWindow.AreaToTagsMapping.GetDictionarySubset(movedTabsStringIds);

			        var newWindow = new WindowLayoutItem
			        {
				        Dto = targetWindowDto,
				        AreaToAppKeyMapping = areaToAppKeyMapping,
				        AreaToInnerLayoutMapping = areaToInnerLayoutMapping,
				        AreaToContextsMapping = areaToContextsMapping,
				        AreaToTagsMapping = areaToTagsMapping
			        };

			        RegisterNewWindowNoLock(newWindow);
			        targetWindow = newWindow;
		        }

		        Log.Info($"Removing tabs from window: '{sourceWindowId}'");
		        // Removal comes after the copy, because both branches above read the moved entries
		        // from the source mappings.
		        RemoveTabsFromWindow(sourceWindow, sourceWindowDto, movedTabsStringIds);

		        // Regenerates tab ids from the source's saved state; a null result is skipped when
		        // persisting below.
		        coercedWindow = _layoutDeduplicator.RegenerateWindowTabsIds(_storableWindows[sourceWindowId].Saved);
	        }

	        // Raised outside the lock, and only for moves that actually changed a window's tab
	        // set.
	        _desktopLayoutChangedSignal.OnNext(Unit.Default);

	        // Persistence runs in the background; a failure is logged with the message given
	        // rather than propagated to the caller.
	        Task.Factory
		        .StartNew(async () =>
		        {
			        if (coercedWindow != null)
			        {
				        await _storableWindowRepository.UpdateSaved(coercedWindow);
			        }
		        })
		        .IgnoreAwait(Log, "Failed update coerced window after tabs moved");

	        TaskHelper.ScheduleOnThreadPool(() =>
		        {
			        // The count is read after the move. A target holding exactly one app key, for
			        // example a new window that received one dragged tab, is labelled as removed
			        // from a complex view; any other count is labelled as moved between views.
			        string unparentingMethodName = targetWindow.AreaToAppKeyMapping.Count == 1 ? "Removed From A Complex View" : "Moved Betwen Complex Views";

			        foreach (var movedTab in movedTabIds)
			        {
				        // A moved tab with no app key entry in the target gives a null or empty
				        // key and sends no analytics.
				        targetWindow.AreaToAppKeyMapping.TryGetValue(movedTab.ToString(), out var appKey);
				        if (!String.IsNullOrEmpty(appKey))
				        {
					        SendAppAnalytics(appKey, unparentingMethodName);
				        }
			        }
		        })
		        .IgnoreAwait(Log, "Failed to send analytics after tabs dropped out");
        }

        /// <summary>
        /// The DTOs describe the layout after the move and the stored items the layout before it.
        /// Every moved tab must exist in the stored source. The source DTO must equal the stored
        /// source minus the moved tabs, and a known target DTO must equal the stored target plus
        /// them.
        /// </summary>
        private bool IsTabsMovementBetweenWindowsValid(WindowDto sourceWindowDto, WindowDto targetWindowDto, UiKey[] movedTabIds)
        {
            if (_commandLineArguments.FailDockingAsserts)
            {
                Log.Warn("FailDockingAsserts option is set. Tab undocking validation marked as failed");
                return false;
            }
            
            var sourceWindowTabIds = GetWindowTabIds(sourceWindowDto).ToHashSet();
            var targetWindowTabIds = GetWindowTabIds(targetWindowDto).ToHashSet();

            if (!_storableWindows.ContainsKey(sourceWindowDto.WindowId))
            {
                LogDockingError("Source window was not found on undocking event", sourceWindowDto.WindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }
                        
            var sourceWindowItem = GetWindowRunningLayoutNoLock(sourceWindowDto.WindowId);
            var actualSourceWindowTabIds = GetWindowTabIds(sourceWindowItem).ToHashSet();
            // Checked before the same-window case, so even a reorder must name tabs that the
            // stored source holds.
            if (!movedTabIds.All(id => actualSourceWindowTabIds.Contains(id)))
	        {
	            LogDockingError("Some moved tabs missing in source window", sourceWindowDto.WindowId, targetWindowDto.WindowId, movedTabIds);
	            return false;
	        }
	        
            // For a reorder the set of tabs must be unchanged; only their order or arrangement in
            // the DTO can differ.
            if (sourceWindowDto.WindowId == targetWindowDto.WindowId)
            {
                if (!actualSourceWindowTabIds.SetEquals(targetWindowTabIds))
                {
                    LogDockingError("Window layout mismatch", sourceWindowDto.WindowId, targetWindowDto.WindowId, movedTabIds);
                    return false;
                }
                return true;
            }

            // Example: stored source {a,b,c} and moved {c} require a source DTO of exactly {a,b}.
            if (!sourceWindowTabIds.SetEquals(actualSourceWindowTabIds.Except(movedTabIds)))
            {
                LogDockingError("Window layout mismatch", sourceWindowDto.WindowId, targetWindowDto.WindowId, movedTabIds);
                return false;
            }

            // A target id that is not stored is treated as a new window, and its DTO contents are
            // not checked.
            if (_storableWindows.ContainsKey(targetWindowDto.WindowId))
            {
                var targetWindowItem = GetWindowRunningLayoutNoLock(targetWindowDto.WindowId);
                var actualTargetWindowTabIds = GetWindowTabIds(targetWindowItem).ToHashSet();
                // Example: stored target {x} and moved {c} require a target DTO of {x,c}.
                if (!targetWindowTabIds.SetEquals(actualTargetWindowTabIds.Union(movedTabIds)))
                {
                    LogDockingError("Window layout mismatch", sourceWindowDto.WindowId, targetWindowDto.WindowId, movedTabIds);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shared by both validators. In docking checks the source id is the window being docked.
        /// </summary>
        private void LogDockingError(string message, UiKey sourceWindowId, UiKey targetWindowId, UiKey[] movedTabIds)
        {
	        Log.Warn($"{message}. SourceWindowId: '{sourceWindowId}', TargetWindowId: '{targetWindowId}', MovedTabIds: {String.Join(";", movedTabIds)}");
        }

        /// <summary>
        /// Takes the source entries whose keys are in movedTabsStringIds and merges them with each
        /// of the target's four mappings. It then adopts the updated DTO and stamps UpdatedOn. The
        /// source is left unchanged.
        /// </summary>
        private static void CopyTabsToWindow(
            WindowLayoutItem sourceWindow, WindowLayoutItem targetWindow,
            WindowDto updatedWindowDto, HashSet<string> movedTabsStringIds)
        {
            var areaToAppKeyMapping = sourceWindow.AreaToAppKeyMapping.GetDictionarySubset(movedTabsStringIds);
            var areaToInnerLayoutMapping = sourceWindow.AreaToInnerLayoutMapping.GetDictionarySubset(movedTabsStringIds);
            var areaToContextsMapping = sourceWindow.AreaToContextsMapping.GetDictionarySubset(movedTabsStringIds);
            var areaToTagsMapping = sourceWindow.AreaToTagsMapping.GetDictionarySubset(movedTabsStringIds);

            targetWindow.AreaToAppKeyMapping = areaToAppKeyMapping.MergeDictionaries(targetWindow.AreaToAppKeyMapping);
            targetWindow.AreaToInnerLayoutMapping = areaToInnerLayoutMapping.MergeDictionaries(targetWindow.AreaToInnerLayoutMapping);
            targetWindow.AreaToContextsMapping = areaToContextsMapping.MergeDictionaries(targetWindow.AreaToContextsMapping);
            targetWindow.AreaToTagsMapping = areaToTagsMapping.MergeDictionaries(targetWindow.AreaToTagsMapping);

            targetWindow.Dto = updatedWindowDto;
            targetWindow.UpdatedOn = DateTime.UtcNow;
        }

        /// <summary>
        /// Replaces the DTO and drops the moved keys from the four area mappings and from
        /// DefaultLayouts, which CopyTabsToWindow does not carry to the target.
        /// </summary>
        private static void RemoveTabsFromWindow(
            WindowLayoutItem window, WindowDto updatedWindowDto, HashSet<string> movedTabsStringIds)
        {
            window.Dto = updatedWindowDto;
            window.AreaToAppKeyMapping = window.AreaToAppKeyMapping.RemoveDictionarySubset(movedTabsStringIds);
            window.AreaToInnerLayoutMapping = window.AreaToInnerLayoutMapping.RemoveDictionarySubset(movedTabsStringIds);
            window.AreaToContextsMapping = window.AreaToContextsMapping.RemoveDictionarySubset(movedTabsStringIds);
            window.AreaToTagsMapping = window.AreaToTagsMapping.RemoveDictionarySubset(movedTabsStringIds);
            window.DefaultLayouts = window.DefaultLayouts.RemoveDictionarySubset(movedTabsStringIds);
            window.UpdatedOn = DateTime.UtcNow;
        }
    }
}
