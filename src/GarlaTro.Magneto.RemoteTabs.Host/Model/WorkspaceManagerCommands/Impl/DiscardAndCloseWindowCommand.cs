/*
 * Closes one window and discards its unsaved changes. It clears the window's changed flag, then
 * removes its running title entry and force-closes it on the UI scheduler. On the background
 * scheduler it then tells the workspace client service the window was discarded and marks it
 * unloaded in the active workspace context. Nothing is done while a workspace unload is
 * registered, and the work runs inside a correlation-id logging scope that is disposed at the end
 * on success or failure.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using IWindowsTitleRegistry = GarlaTro.Magneto.UI.Windows.IWindowsTitleRegistry;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class DiscardAndCloseWindowCommand : IDiscardAndCloseWindowCommand, IWindowCloseOperationCommand
    {
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskFactory _uiTaskFactory;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IUiRepository _uiRepository;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly GarlaTro.Contracts.Logging.ILogContextProvider _logContextProvider;

        public DiscardAndCloseWindowCommand(IWorkspaceClientService workspaceClientService,
            TaskFactory uiTaskFactory, TaskScheduler backgroundTaskScheduler, 
            IUiRepository uiRepository, IWindowsTitleRegistry windowsTitleRegistry,
            GarlaTro.Contracts.Logging.ILogContextProvider logContextProvider)
        {
            _workspaceClientService = workspaceClientService;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiRepository = uiRepository;
            _windowsTitleRegistry = windowsTitleRegistry;
            _logContextProvider = logContextProvider;
        }

        public Task Execute(IWorkspaceManagerState state, UiKey windowId)
        {
            Logger.InfoFormat("Closing window {0} without saving", windowId);
            lock (state.GetWorkspaceContextSyncRoot())
            {
                // During a workspace unload the call returns an already completed task and leaves
                // the window alone; no logging scope has been created yet on this path.
                if (state.GetWorkspaceUnloadingTask() != null)
                {
                    Logger.Info("Workspace is unloading, cannot close window");
                    return ThreadingExtensions.TrueTask;
                }
            }

            // NOTE: Remember to dispose the logging context
            var loggingScope = _logContextProvider.CreateCorrelationIdContext(nameof(DiscardAndCloseWindowCommand), null, false);
            
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out IMagnetoWindowComponentController windowController), "Cannot find IMagnetoWindowComponentController"); 
            // The changed flag is cleared on the calling thread, before the UI-scheduler close is
            // queued.
            windowController.SetWindowChangedFlag(false, "window discarded and closed");
            
            return _uiTaskFactory.StartNew(() =>
            { 
                _windowsTitleRegistry.DeleteRunning(windowId);
                state.ForceWindowClose(windowId);
            }).ContinueWith(t =>
            {
                // Wait rethrows a failure of the UI step, so the service is not notified and the
                // context is not updated for a window that did not close.
                t.Wait();
                _workspaceClientService.WindowDiscarded(windowId);
                lock (state.GetWorkspaceContextSyncRoot())
                {
                    state.GetActiveWorkspaceContext().MarkSavedWindowAsUnloaded(windowId);
                }
            }, _backgroundTaskScheduler).ContinueWith(t =>
            {
                loggingScope.Dispose();
                // Returning t and unwrapping makes the result mirror t's outcome after the scope
                // is disposed, so failures still reach the caller.
                return t;
            }).Unwrap();
        }

        private static readonly ILog Logger = LogManager.GetLogger<DiscardAndCloseWindowCommand>();
    }
}
