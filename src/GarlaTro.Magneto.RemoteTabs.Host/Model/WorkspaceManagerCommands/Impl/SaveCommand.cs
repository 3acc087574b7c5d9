/*
 * Saves the layout of every running window in the active workspace. It snapshots the running
 * window ids under the workspace lock and clears each window's changed flag. It then collects the
 * layouts asynchronously, and a continuation on the background scheduler sends them to the client
 * service, saves each window's title and records the saved windows in the workspace context. If
 * the workspace is unloading, no save happens and the unloading task is returned instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class SaveCommand : ISaveCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<SaveCommand>();

        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IUiRepository _uiRepository;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        public SaveCommand(
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            IWorkspaceClientService workspaceClientService,
            TaskScheduler backgroundTaskScheduler,
            IUiRepository uiRepository,
            IWindowsTitleRegistry windowsTitleRegistry)
        {
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _workspaceClientService = workspaceClientService;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiRepository = uiRepository;
            _windowsTitleRegistry = windowsTitleRegistry;
        }

        /// <summary>
        /// The returned task completes after the continuation finishes, so callers awaiting it see
        /// the saved state already recorded in the context.
        /// </summary>
        public Task Execute(IWorkspaceManagerState state)
        {
            HashSet<UiKey> runningWindows;

            lock (state.GetWorkspaceContextSyncRoot())
            {
                // Checked under the same lock as the snapshot, so an unload that starts after this
                // point cannot interleave with taking the window list.
                var unloadingTask = state.GetWorkspaceUnloadingTask();
                if (unloadingTask != null)
                {
                    Logger.Info("Workspace is unloading, nothing to save");

                    // Returning the unloading task lets the caller wait for the unload rather than
                    // for a save.
                    return unloadingTask;
                }

                // Copies the ids into a new set so the loop and the collection below work on a
                // fixed list even if the context changes once the lock is released.
                runningWindows = new HashSet<UiKey>(state.GetActiveWorkspaceContext().RunningWindowIds);
            }

            foreach (var id in runningWindows)
            {
                // A running window without a controller stops the command here, before any layout
                // is collected.
                Guard.IsTrue(
                    _uiRepository.TryResolveController<IMagnetoWindowComponentController>(id, out var controller),
                    "Cannot find IMagnetoWindowComponentController");
                // Flags are cleared before the layouts are collected, so they stay cleared even if
                // collection later fails.
                controller.SetWindowChangedFlag(false, "layout saved");
            }

            return _workspaceLayoutProvider.CollectWindows(runningWindows, true)
                .ContinueWith(t =>
                {
                    // Reading Result rethrows any collection failure, so nothing is sent, titled
                    // or recorded for a faulted collection.
                    var layouts = t.Result;
                    
                    _workspaceClientService.LayoutSaved(new SaveLayoutRequest
                    {
                        WindowLayouts = layouts,
                        DiscardRunningLayout = false
                    });
                    
                    foreach (var windowLayout in layouts)
                    {
                        // Titles are saved only for windows that came back with a layout, not for
                        // every id in the snapshot.
                        _windowsTitleRegistry.Save(windowLayout.WindowDto.WindowId);
                    }

                    // The continuation runs on the background scheduler, so the context is locked
                    // again before it is updated.
                    lock (state.GetWorkspaceContextSyncRoot())
                    {
                        state.GetActiveWorkspaceContext()
                            .UpdateSavedWindows(layouts.Select(wl => wl.WindowDto));
                    }
                }, _backgroundTaskScheduler);
        }
    }
}
