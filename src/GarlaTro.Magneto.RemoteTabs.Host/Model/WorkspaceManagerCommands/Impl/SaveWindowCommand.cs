/*
 * Saves the layout of a single window identified by its UiKey. If the workspace is unloading, it
 * returns an already completed task with a null layout. Otherwise it clears the window's changed
 * flag and collects that window's layout. A continuation on the background scheduler then saves
 * the title, notifies the client service and records the window as saved. The returned task yields
 * the collected layout, or null when none was found.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class SaveWindowCommand : ISaveWindowCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<SaveWindowCommand>();

        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IUiRepository _uiRepository;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        public SaveWindowCommand(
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
        /// Callers must treat a null result as "not saved", since both the unloading case and a
        /// missing layout produce it.
        /// </summary>
        public Task<WindowLayoutData> Execute(IWorkspaceManagerState state, UiKey windowId)
        {
            Logger.InfoFormat("Saving window: {0}", windowId);

            lock (state.GetWorkspaceContextSyncRoot())
            {
                if (state.GetWorkspaceUnloadingTask() != null)
                {
                    Logger.Info("Workspace is unloading, cannot save window");

                    // Unlike the whole-workspace save, this does not hand back the unloading task
                    // but a completed task with no layout.
                    return ThreadingExtensions.FromValue<WindowLayoutData>(null);
                }
            }

            // The unloading check's lock is already released here, so an unload may begin while
            // the flag is being cleared and the layout collected.
            Guard.IsTrue(
                _uiRepository.TryResolveController<IMagnetoWindowComponentController>(windowId, out var controller),
                "Cannot find IMagnetoWindowComponentController");
            // The flag is cleared before collection and is not restored if no layout is found
            // later.
            controller.SetWindowChangedFlag(false, "window saved");

            return _workspaceLayoutProvider.CollectWindowById(windowId, true)
                .ContinueWith(windowLayoutsTask =>
                {
                    // Reading Result rethrows a faulted collection, so the task fails instead of
                    // returning null.
                    var windowLayout = windowLayoutsTask.Result;
                    if (windowLayout == null)
                    {
                        Logger.ErrorFormat("No windows found while collecting windows layout by windowId '{0}'",
                            windowId.ToString());
                        // Returning null skips the title save, the client notification and the
                        // context update.
                        return null;
                    }

                    _windowsTitleRegistry.Save(windowId);
                    _workspaceClientService.WindowSaved(windowLayout);

                    lock (state.GetWorkspaceContextSyncRoot())
                    {
                        // Enumerable.Repeat wraps the single DTO as a one-element sequence for
                        // UpdateSavedWindows, which the workspace save also feeds with a sequence.
                        state.GetActiveWorkspaceContext().UpdateSavedWindows(Enumerable.Repeat(windowLayout.WindowDto, 1));
                    }

                    return windowLayout;
                }, _backgroundTaskScheduler);
        }
    }
}
