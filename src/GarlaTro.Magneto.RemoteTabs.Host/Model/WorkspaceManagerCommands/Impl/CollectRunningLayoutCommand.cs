/*
 * Returns the running workspace's window layouts, inner layouts included, but first waits out any
 * workspace unload in progress. The unloading check runs under the workspace context sync root,
 * and the collection itself runs outside the lock.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class CollectRunningLayoutCommand : ICollectRunningLayoutCommand
    {
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public CollectRunningLayoutCommand(IWorkspaceLayoutProvider workspaceLayoutProvider, TaskScheduler backgroundTaskScheduler)
        {
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public Task<WindowLayoutData[]> Execute(IWorkspaceManagerState state)
        {
            lock (state.GetWorkspaceContextSyncRoot())
            {
                var unloadingTask = state.GetWorkspaceUnloadingTask();
                if (unloadingTask != null)
                {
                    Logger.Info("Workspace is unloading, re-scheduling");
                    // After the unload finishes, Execute is called again instead of collecting
                    // directly, so the check repeats and a newer unload is waited out too. Wait
                    // rethrows if the unload failed, which faults this task instead of collecting.
                    return unloadingTask
                        .ContinueWith(t =>
                        {
                            t.Wait();
                            return Execute(state);
                        }, _backgroundTaskScheduler)
                        .Unwrap(_backgroundTaskScheduler);
                }
            }

            return _workspaceLayoutProvider.CollectWindows(collectInnerLayouts: true);
        }

        private static readonly ILog Logger = LogManager.GetLogger<CollectRunningLayoutCommand>();
    }
}
