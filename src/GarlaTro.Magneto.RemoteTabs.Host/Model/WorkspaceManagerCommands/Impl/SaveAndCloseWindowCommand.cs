/*
 * Saves one window and unloads it. The window's layout is collected and its title moved from
 * running to saved, and the window is force-closed on the UI scheduler. The saved description is
 * then stored in the active workspace context and reported to the remote client service on a
 * background scheduler. Execute refuses to act while the workspace itself is unloading. The
 * window's changed flag is cleared before collecting, and a correlation-id logging scope wraps the
 * task chain.
 */
#region

using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using UiRepository = GarlaTro.UI.Modularity.IUiRepository;
#endregion

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    /// <summary>
    /// Exposes the same Execute through both the save-and-close and the window-close-operation
    /// command interfaces.
    /// </summary>
    internal class SaveAndCloseWindowCommand : ISaveAndCloseWindowCommand, IWindowCloseOperationCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<SaveAndCloseWindowCommand>();

        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly UiRepository _uiRepository;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly ILogContextProvider _logContextProvider;

        public SaveAndCloseWindowCommand(
            IWorkspaceClientService workspaceClientService,
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            TaskScheduler backgroundTaskScheduler,
            TaskFactory uiTaskFactory,
            UiRepository uiRepository,
            IWindowsTitleRegistry windowsTitleRegistry,
            ILogContextProvider logContextProvider)
        {
            _workspaceClientService = workspaceClientService;
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _uiRepository = uiRepository;
            _windowsTitleRegistry = windowsTitleRegistry;
            _logContextProvider = logContextProvider;
        }

        public Task Execute(IWorkspaceManagerState state, UiKey windowId)
        {
            Logger.InfoFormat("Saving & Closing window {0}", windowId);
            lock (state.GetWorkspaceContextSyncRoot())
            {
                // A non-null unloading task means the whole workspace is being unloaded; the
                // command returns a completed TrueTask and leaves the window alone. This check
                // comes before the logging scope is created, so that path has no scope to dispose.
                if (state.GetWorkspaceUnloadingTask() != null)
                {
                    Logger.Info("Workspace is unloading, cannot close window");
                    return ThreadingExtensions.TrueTask;
                }
            }

            var loggingScope = _logContextProvider.CreateCorrelationIdContext(nameof(SaveAndCloseWindowCommand));
            // The window's controller must resolve, and Guard.IsTrue checks the resolve result
            // before the controller is used.
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out IMagnetoWindowComponentController windowController), "Cannot find IMagnetoWindowComponentController");
            windowController.SetWindowChangedFlag(false, "window saved and closed");
            // The second argument passed here is true; the collected layout supplies the WindowDto
            // that is later stored and sent to the client.
            return _workspaceLayoutProvider.CollectWindowById(windowId, true).ContinueWith(
                    saveWindowTask =>
                    {
                        var savedWindow = saveWindowTask.Result;
                        // A null result ends the chain quietly: the window is not closed, and the
                        // next continuation returns without updating the context or notifying the
                        // client.
                        if (savedWindow is null)
                        {
                            Logger.ErrorFormat(
                                "No windows found while collecting windows layout by windowId '{0}'",
                                windowId.ToString());
                            return null;
                        }

                        // The title is saved before its running registration is deleted, so the
                        // name stays reserved for the saved window.
                        _windowsTitleRegistry.Save(windowId);
                        _windowsTitleRegistry.DeleteRunning(windowId);
                        savedWindow.WindowDto.IsUnloaded = true;
                        // The unload time is stored as Unix time; reloading that window clears
                        // this field and IsUnloaded again.
                        savedWindow.WindowDto.UnloadedOnEpochTimestamp = DateTimeUnixTime.GetCurrentUnixTime();

                        // Runs on the UI scheduler along with the collection result, and before
                        // the background step stores the window as saved.
                        state.ForceWindowClose(windowId);

                        return savedWindow;
                    },
                    _uiTaskFactory.Scheduler)
                .ContinueWith(
                    closeTask =>
                    {
                        var closedWindow = closeTask.Result;
                        if (closedWindow is null)
                        {
                            return;
                        }

                        // The same sync root guards every workspace-context change in these
                        // commands, so the saved-window update does not race with other commands.
                        lock (state.GetWorkspaceContextSyncRoot())
                        {
                            state.GetActiveWorkspaceContext()
                                .UpdateSavedWindows(Enumerable.Repeat(closedWindow.WindowDto, 1));
                        }

                        _workspaceClientService.WindowClosedAndSaved(closedWindow);
                    },
                    _backgroundTaskScheduler)
                .ContinueWith(finalTask => { loggingScope.Dispose(); finalTask.GetAwaiter().GetResult(); });
        }

    }
}
