/*
 * Removes a set of windows by id without asking the user. Ids whose controller resolves as an
 * IWindow count as open: each is marked for unload and force-closed on the UI thread. The
 * remaining ids count as saved-only. After every close task has finished, a background
 * continuation deletes titles, removes all ids from the active workspace context under the sync
 * root, refreshes the menu and notifies the client service with the full id list. For example,
 * with ids [A, B] where only A is open, A is closed, A's running and saved titles and B's saved
 * title are deleted, and RemoveSavedWindows gets [A, B].
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class RemoveWindowsWithoutConfirmationCommand : IRemoveWindowsWithoutConfirmationCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoveWindowsWithoutConfirmationCommand>();
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IUiRepository _uiRepository;

        public RemoveWindowsWithoutConfirmationCommand(IWorkspaceClientService workspaceClientService,
            IWindowsTitleRegistry windowsTitleRegistry, IUiRepository uiRepository,
            TaskScheduler backgroundTaskScheduler,
            TaskFactory uiTaskFactory)
        {
            _workspaceClientService = workspaceClientService;
            _windowsTitleRegistry = windowsTitleRegistry;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _uiRepository = uiRepository;
        }

        public Task Execute(IWorkspaceManagerState state, UiKey[] windowIds)
        {
            Logger.InfoFormat("Remove window w/o confirmation has been received for the following windowIds: {0}",
                string.Join(", ", windowIds));

            var windowIdsToCloseBeforeRemove = new List<UiKey>();
            var savedWindowsToRemove = new List<UiKey>();
            foreach (var windowId in windowIds)
            {
                // Whether an id counts as open depends only on whether the UI repository can
                // resolve an IWindow controller for it.
                if (_uiRepository.TryResolveController(windowId, out IWindow _))
                {
                    windowIdsToCloseBeforeRemove.Add(windowId);
                }
                else
                {
                    savedWindowsToRemove.Add(windowId);
                }
            }

            var removingTasks = new Task[windowIdsToCloseBeforeRemove.Count];
            for (var i = 0; i < windowIdsToCloseBeforeRemove.Count; i++)
            {
                // The key is copied into a local declared inside the loop body, so each lambda
                // captures its own id instead of the shared loop counter.
                var key = windowIdsToCloseBeforeRemove[i];
                // Each open window is marked for unload before its close is queued on the UI
                // thread.
                state.RegisterWindowToBeUnloaded(key);
                removingTasks[i] = _uiTaskFactory.StartNew(() =>
                {
                    Logger.InfoFormat("Removing window: {0}", key);
                    state.ForceWindowClose(key);
                });
            }

            // The factory is built on the background scheduler, so the cleanup continuation runs
            // off the UI thread.
            var taskFactory = new TaskFactory(_backgroundTaskScheduler);
            return taskFactory
                .ContinueWhenAll(removingTasks.Length > 0 ? removingTasks : new[] { ThreadingExtensions.TrueTask },
                    tasks =>
                    {
                        // The outcomes of the close tasks are not inspected here, and cleanup
                        // proceeds for every open id.
                        for (var i = 0; i < windowIdsToCloseBeforeRemove.Count; i++)
                        {
                            var uiKey = windowIdsToCloseBeforeRemove[i];
                            _windowsTitleRegistry.DeleteRunning(uiKey);
                            _windowsTitleRegistry.DeleteSaved(uiKey);
                        }

                        // Saved-only windows have no running title, so only their saved title is
                        // deleted.
                        for (var i = 0; i < savedWindowsToRemove.Count; i++)
                        {
                            _windowsTitleRegistry.DeleteSaved(savedWindowsToRemove[i]);
                        }

                        lock (state.GetWorkspaceContextSyncRoot())
                        {
                            WorkspaceContext activeWorkspaceContext = state.GetActiveWorkspaceContext();
                            // The full original id list is passed here, covering both open and
                            // saved-only windows.
                            activeWorkspaceContext.RemoveSavedWindows(windowIds);
                            activeWorkspaceContext.RefreshWorkspaceMenu();
                        }

                        _workspaceClientService.WindowsRemoved(windowIds);

                        Logger.Info("Remove windows w/o confirmation request proceeded");
                    });
        }
    }
}
