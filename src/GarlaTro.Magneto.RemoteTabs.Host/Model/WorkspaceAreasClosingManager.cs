/*
 * Tracks the closing actions of remote areas, keyed by area id, while tabs close. Before-close
 * questions go to every area in turn on the background scheduler. A closing action is raised at
 * most once per area while it is pending. Its TaskCompletionSource stays in _closingActions until
 * the controller's event reports the action performed.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Asks the remote areas before a close whether they need the user's confirmation, and runs their
    /// closing actions for the close commands: a result comes back only for an
    /// area that returned a warning, and WaitForExitActions ends when every area has reported
    /// ClosingActionPerformed. An area with a closing action under way is closing already.
    /// </summary>
    internal sealed class WorkspaceAreasClosingManager : IWorkspaceAreasClosingManager
    {
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceAreasClosingManager>();

        private readonly IRemoteViewsController _remoteViewsController;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly ConcurrentDictionary<UiKey, TaskCompletionSource<bool>> _closingActions = new ConcurrentDictionary<UiKey, TaskCompletionSource<bool>>();

        public WorkspaceAreasClosingManager(IRemoteViewsController remoteViewsController, TaskScheduler backgroundTaskScheduler)
        {
            _remoteViewsController = remoteViewsController;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            // This subscription is what completes and removes the pending closing actions.
            _remoteViewsController.AreaClosingActionPerformed += OnAreaClosingActionPerformed;
        }

        public Task<AreaBeforeCloseResult[]> PropagateOnBeforeClose(IEnumerable<UiKey> tabIds, string workspaceName = null)
        {
            // Copied on the caller's thread, so the background task does not enumerate the
            // caller's sequence.
            var areaIds = tabIds.ToArray();
            Logger.InfoFormat("Asking {0} areas of workspace '{1}' before close", areaIds.Length, workspaceName);
            // Areas are asked one after another. A null answer, or one without a warning, is
            // dropped, so an empty array means that no area needs confirmation.
            return Task.Factory.StartNew(
                () => areaIds.Select(_remoteViewsController.RaiseOnBeforeClose)
                    .Where(result => result?.OnBeforeCloseWarningDto != null)
                    .ToArray(),
                CancellationToken.None, TaskCreationOptions.None, _backgroundTaskScheduler);
        }

        public Task WaitForExitActions(IEnumerable<UiKey> areasWithExitActions)
        {
            var waits = new List<Task>();
            foreach (var areaId in areasWithExitActions)
            {
                var started = new TaskCompletionSource<bool>();
                // If another wait already started this area's action, GetOrAdd returns that entry
                // and the area is not asked again. Only the caller whose entry went in raises the
                // action.
                var closingAction = _closingActions.GetOrAdd(areaId, started);
                if (closingAction == started)
                {
                    if (_remoteViewsController.TryGetRemoteAreaController(areaId) == null)
                    {
                        // An area that is gone has no closing action to wait for.
                        _closingActions.TryRemove(areaId, out _);
                        // Completed at once, with false instead of the true that a performed
                        // action gives, so its waiters go on.
                        started.TrySetResult(false);
                    }
                    else
                    {
                        _remoteViewsController.RaisePerformClosingAction(areaId);
                    }
                }

                waits.Add(closingAction.Task);
            }

            // With no areas the list is empty and the task is complete at once; otherwise it ends
            // when every listed area's action is done.
            return Task.WhenAll(waits);
        }

        public bool AreAreasPerformClosingActions(IEnumerable<UiKey> closingAreasIds)
        {
            // True if any one of the areas still has a pending action; an empty list gives false.
            return closingAreasIds.Any(_closingActions.ContainsKey);
        }

        public Task<AreaBeforeCloseResult[]> GetWindowConfirmationState(IMagnetoWindowComponentController windowComponent, IWorkspaceManagerState state)
        {
            var tabIds = windowComponent.TabIds.ToArray();
            // The workspace is looked up from the first tab only; a window without tabs gives no
            // name and an empty result.
            var workspace = tabIds.Length > 0 ? state.GetTabWorkspaceContext(tabIds[0]) : null;
            return PropagateOnBeforeClose(tabIds, workspace?.WorkspaceName);
        }

        private void OnAreaClosingActionPerformed(UiKey areaId)
        {
            // Removing before completing lets a later wait raise a new closing action for this
            // area.
            if (_closingActions.TryRemove(areaId, out var closingAction))
            {
                closingAction.TrySetResult(true);
            }
        }
    }
}
