/*
 * Unloads the active workspace on exit, either saving its layout to the workspace client service
 * or discarding it, then closes every window that was running when the call began. The public
 * Execute snapshots the running window ids under the context sync root. The private Execute claims
 * the unloading registration, registers the snapshot windows to be unloaded and picks one of three
 * unload paths. Windows are closed on the UI scheduler only after that path succeeds, and the
 * unloading registration is released on the background scheduler in every outcome.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class ExitCommand : IExitCommand
    {
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly TaskFactory _uiTaskFactory;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        public ExitCommand(IWorkspaceLayoutProvider workspaceLayoutProvider, IWorkspaceClientService workspaceClientService,
            TaskFactory uiTaskFactory, TaskScheduler backgroundTaskScheduler, IWindowsTitleRegistry windowsTitleRegistry)
        {
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _workspaceClientService = workspaceClientService;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _windowsTitleRegistry = windowsTitleRegistry;
        }

        public Task Execute(IWorkspaceManagerState state, bool save = true, string layoutName = null,
            WindowLayoutData[] precollectedLayout = null, DontAskExitChoice dontAskChoice = default(DontAskExitChoice))
        {
            HashSet<UiKey> workspaceWindowsSnapshot;
            lock (state.GetWorkspaceContextSyncRoot())
            {
                // Collecting, saving and closing all work on this set rather than on the live
                // context, so windows opened after this point are not part of the exit.
                workspaceWindowsSnapshot = new HashSet<UiKey>(state.GetActiveWorkspaceContext().RunningWindowIds.ToArray());
            }
            return Execute(state, save, workspaceWindowsSnapshot, precollectedLayout, layoutName, dontAskChoice);
        }

        private Task Execute(IWorkspaceManagerState state, bool save, HashSet<UiKey> workspaceWindowsSnapshot,
            WindowLayoutData[] precollectedLayout, string layoutName, DontAskExitChoice dontAskChoice)
        {
            bool registered;
            var workspaceUnloadingTask = state.TryRegisterUnloadingWorkspace(out registered);
            // A second exit while an unload is registered gets back the task already in progress;
            // nothing is collected, saved or closed again.
            if (!registered)
            {
                Logger.Info("Workspace is already unloading");
                return workspaceUnloadingTask;
            }

            state.RegisterWindowsToBeUnloaded(workspaceWindowsSnapshot);
            Logger.InfoFormat("Exiting workspace, save: {0}", save);
            // With save false the layout is discarded. With save true, a precollected layout is
            // saved as given, and a null one is first collected from the snapshot windows.
            var unloadTask = save
                ? precollectedLayout == null
                    ? CollectAndSaveWorkspace(workspaceWindowsSnapshot, layoutName, dontAskChoice)
                    : SaveCollectedWorkspace(workspaceWindowsSnapshot, precollectedLayout, layoutName, dontAskChoice)
                : DiscardWorkspace(dontAskChoice);

            return unloadTask.ContinueWith(a =>
                {
                    // Wait rethrows a failed save or discard, so no window is closed in that case,
                    // and the failure passes on to the next step.
                    a.Wait();
                    foreach (UiKey key in workspaceWindowsSnapshot)
                    {
                        _windowsTitleRegistry.DeleteRunning(key);
                        state.ForceWindowClose(key);
                    }
                }, _uiTaskFactory.Scheduler)
                .ContinueWith(a =>
                {
                    // Unregistered before an earlier failure is rethrown, so the workspace is
                    // not left marked as unloading.
                    state.UnRegisterUnloadingWorkspace();
                    a.Wait();
                    Logger.Info(save ? "Successfully saved & exited" : "Successfully exited without save");
                }, _backgroundTaskScheduler);
        }

        private Task CollectAndSaveWorkspace(HashSet<UiKey> workspaceWindowsSnapshot, string layoutName, DontAskExitChoice dontAskChoice)
        {
            return _workspaceLayoutProvider.CollectWindows(workspaceWindowsSnapshot, true)
                .ContinueWith(t =>
                {
                    // Result rethrows a collection failure, which faults this task and, through
                    // the caller's chain, skips closing the windows.
                    WindowLayoutData[] unloadedWorkspaceDump = t.Result;
                    Logger.InfoFormat("Windows dump collected. Saving {0} windows", unloadedWorkspaceDump.Length);
                    SaveWorkspace(workspaceWindowsSnapshot, unloadedWorkspaceDump, layoutName, dontAskChoice);
                }, _uiTaskFactory.Scheduler);
        }

        private Task SaveCollectedWorkspace(HashSet<UiKey> workspaceWindowsSnapshot,
            WindowLayoutData[] unloadedWorkspaceDump, string layoutName, DontAskExitChoice dontAskChoice)
        {
            return _uiTaskFactory.StartNew(() => SaveWorkspace(workspaceWindowsSnapshot, unloadedWorkspaceDump, layoutName, dontAskChoice));
        }

        private void SaveWorkspace(HashSet<UiKey> workspaceWindowsSnapshot,
            WindowLayoutData[] unloadedWorkspaceDump, string layoutName, DontAskExitChoice dontAskChoice)
        {
            // One Unix timestamp is taken and written to every collected window, so all windows in
            // this exit share the same unload time.
            long epoch = DateTimeUnixTime.GetCurrentUnixTime();

            foreach (WindowLayoutData dump in unloadedWorkspaceDump)
            {
                dump.WindowDto.UnloadedOnEpochTimestamp = epoch;
            }

            Logger.InfoFormat("Windows close requested for {0} windows", unloadedWorkspaceDump.Length);

            foreach (UiKey key in workspaceWindowsSnapshot)
            {
                _windowsTitleRegistry.Save(key);
            }

            // The request sets DiscardRunningLayout and carries the dont-ask choice; the discard
            // path passes that choice through SetRememberedDontAskExitChoice instead.
            var request = new SaveLayoutRequest
            {
                DiscardRunningLayout = true,
                WindowLayouts = unloadedWorkspaceDump,
                NewLayoutName = layoutName,
                DontAskExitChoice = dontAskChoice,
            };

            _workspaceClientService.LayoutSaved(request);
        }

        private Task DiscardWorkspace(DontAskExitChoice dontAskChoice)
        {
            _workspaceClientService.SetRememberedDontAskExitChoice(dontAskChoice);
            _workspaceClientService.RunningLayoutDiscarded();            
            // Both service calls run synchronously on the caller's thread, so the returned task is
            // already completed with true.
            return ThreadingExtensions.FromValue(true);
        }

        private static readonly ILog Logger = LogManager.GetLogger<ExitCommand>();
    }
}
