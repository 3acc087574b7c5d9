/*
 * Tracks the opening of a set of windows through three stages: the request task, Prepared once
 * every tab's area is reported ready, and Loaded once each one is reported loaded. The constructor
 * collects area ids from the tabs of windows that are not unloaded and subscribes to the notifier.
 * Each handler strikes ids off its own set and detaches itself when that set is empty. A failed
 * request faults both stages and detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Threading;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class OpeningWindowsState : IOpeningWindowsState
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(OpeningWindowsState));
        private readonly IWorkspaceNotifier _workspaceNotifier;
        private readonly ConcurrentSet<UiKey> _areaIdsToPrepare;
        private readonly ConcurrentSet<UiKey> _areaIdsToLoad;
        private readonly TaskCompletionSource _preparedCompletion = new TaskCompletionSource();
        private readonly TaskCompletionSource _loadedCompletion = new TaskCompletionSource();

        public OpeningWindowsState(IWorkspaceNotifier  workspaceNotifier, IEnumerable<WindowDto> windows, Task requesting)
        {
            _workspaceNotifier = workspaceNotifier;
            Requested = requesting;
            requesting.ContinueWithSynchronously(task =>
            {
                var exception = task.Exception;
                if (exception == null)
                {
                    Log.Debug($"Open windows requested from MPH");
                }
                else
                {
                    // The request task's AggregateException is unwrapped to its first inner
                    // exception, so code awaiting Prepared or Loaded sees the underlying error.
                    var baseEx = exception.InnerException;
                    Log.Error("Open windows request failed - " + baseEx?.Message);
                    _preparedCompletion.TrySetException(baseEx);
                    workspaceNotifier.AreasReady -= WorkspaceNotifierOnAreasReady;

                    _loadedCompletion.TrySetException(baseEx);
                    workspaceNotifier.AreaLoaded -= WorkspaceNotifierOnAreaLoaded;
                }
            });

            // Tabs of unloaded windows are skipped, so those areas are never waited for.
            var areaIds = windows.Where(window => !window.IsUnloaded)
                .SelectMany(window => window.GetTabs()).Select(tab => tab.AreaId).ToArray();

            _areaIdsToPrepare = new ConcurrentSet<UiKey>(areaIds);
            // There are two separate sets because readiness and loading are reported by different
            // events and complete independently.
            _areaIdsToLoad = new ConcurrentSet<UiKey>(areaIds);

            workspaceNotifier.AreasReady += WorkspaceNotifierOnAreasReady;
            workspaceNotifier.AreaLoaded += WorkspaceNotifierOnAreaLoaded;
        }

        public Task Requested { get; }

        public Task Prepared => _preparedCompletion.Task;

        public Task Loaded => _loadedCompletion.Task;

        private void WorkspaceNotifierOnAreaLoaded(UiKey areaKey, bool result)
        {
            // The bool result is not checked, so an area counts as loaded whichever way it
            // reports.
            _areaIdsToLoad.Remove(areaKey);
            if (!_areaIdsToLoad.Any())
            {
                _workspaceNotifier.AreaLoaded -= WorkspaceNotifierOnAreaLoaded;
                Log.Debug($"All areas are loaded on Toolbar-side");
                _loadedCompletion.TryComplete();
            }
        }

        /// <summary>
        /// One event may report several areas. For example, with {A, B, C} pending, AreasReady([A,
        /// B]) leaves {C}, and a later AreasReady([C]) empties the set, detaches the handler and
        /// completes Prepared.
        /// </summary>
        private void WorkspaceNotifierOnAreasReady(UiKey[] areaKeys)
        {
            foreach (var areaKey in areaKeys)
            {
                _areaIdsToPrepare.Remove(areaKey);
            }

            if (!_areaIdsToPrepare.Any())
            {
                _workspaceNotifier.AreasReady -= WorkspaceNotifierOnAreasReady;
                Log.Debug($"All areas are prepared on MPH-side");
                _preparedCompletion.TryComplete();
            }
        }
    }
}
