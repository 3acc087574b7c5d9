/*
 * Closes the active workspace without saving. It claims the workspace's unloading registration,
 * then snapshots the running window and tab keys on the background scheduler and marks the tabs'
 * remote areas dead. It then force-closes each window on the UI scheduler, releases the unloading
 * registration and disposes a correlation-id logging scope. Every lock taken is the state's
 * workspace context sync root, and each is held only for a read or a registration, never across
 * scheduled work.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class CloseWorkspaceCommand : ICloseWorkspaceCommand
    {
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IRemoteViewsController _remoteViewsController;
        private readonly GarlaTro.Contracts.Logging.ILogContextProvider _logContextProvider;

        public CloseWorkspaceCommand(IRemoteViewsController remoteViewsController,
            GarlaTro.Contracts.Logging.ILogContextProvider logContextProvider,
            TaskScheduler backgroundTaskScheduler, TaskFactory uiTaskFactory)
        {
            _remoteViewsController = remoteViewsController;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _logContextProvider = logContextProvider;
        }

        public Task Execute(IWorkspaceManagerState state)
        {
            Logger.Info("Closing workspace");
            lock (state.GetWorkspaceContextSyncRoot())
            {
                bool registered;
                // When an unload is already registered, registered comes back false and the task
                // returned here is handed back as is, so concurrent callers share it instead of
                // starting a second close.
                var workspaceUnloadingTask = state.TryRegisterUnloadingWorkspace(out registered);
                if (!registered)
                {
                    return workspaceUnloadingTask;
                }   
            }
            
            // NOTE: Remember to dispose the logging context (you can do it in the last ContinueWith step)
            var loggingScope = _logContextProvider.CreateCorrelationIdContext(nameof(CloseWorkspaceCommand), null, false);
            
            return RunOnThread(() =>
            {
                UiKey[] windowKeys;
                UiKey[] tabKeys;
                // Keys are copied to arrays under the lock, so the later steps work on a fixed
                // snapshot even if the context's running collections change afterwards.
                lock (state.GetWorkspaceContextSyncRoot())
                {
                    var context = state.GetActiveWorkspaceContext();
                    windowKeys = context.RunningWindowIds.ToArray();
                    tabKeys = context.RunningTabIds.ToArray();
                }
                
                _remoteViewsController.MarkAreasAsDead(tabKeys);
                // The windows are registered for unloading here, before any of them is
                // force-closed on the UI scheduler in the next step.
                state.RegisterWindowsToBeUnloaded(windowKeys);
                return windowKeys;
            }).ContinueWith(windowKeysTask =>
            {
                // Result rethrows a failure of the snapshot step, wrapped in an
                // AggregateException, and that failure then flows through the later steps.
                var windowKeys = windowKeysTask.Result;
               
                Logger.InfoFormat("Closing {0} without save", windowKeys.Length);
               
                foreach (var windowKey in windowKeys)
                {
                    state.ForceWindowClose(windowKey);
                }
            }, _uiTaskFactory.Scheduler)
            .ContinueWith(closeTask =>
            {
                lock (state.GetWorkspaceContextSyncRoot())
                {
                    state.UnRegisterUnloadingWorkspace();
                }
                
                Logger.Info("Workspace closed");
                // The unloading registration is dropped first, so even a failed close frees the
                // workspace, and only then is the earlier failure rethrown.
                closeTask.GetAwaiter().GetResult();
            }).ContinueWith(t =>
            {
                loggingScope.Dispose();
                // Rethrowing after Dispose keeps the returned task faulted when any earlier step
                // failed, while the scope is still released.
                t.GetAwaiter().GetResult();
            });
        }

        private static readonly ILog Logger = LogManager.GetLogger<CloseWorkspaceCommand>();

        private Task<T> RunOnThread<T>(System.Func<T> provider)
        {
            return Task.Factory.StartNew(provider, System.Threading.CancellationToken.None, TaskCreationOptions.PreferFairness, _backgroundTaskScheduler);
        }
    }
}
