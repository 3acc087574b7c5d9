/*
 * Reverts the active workspace to its saved desktop layout once the user confirms. Under the
 * workspace lock, Execute copies the running tab ids and the workspace name. ShowConfirmation then
 * lets each area react to the close and shows a revert flyout on the UI scheduler. Only on a true
 * answer does the command close the workspace and then ask the remote client service to open the
 * saved layout. A correlation-id logging scope covers the whole chain and is disposed in the final
 * continuation, whatever the outcome.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Windows;
#endregion

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    /// <summary>
    /// Holds no mutable state of its own, so one instance can serve repeated Execute calls; all
    /// per-call data travels through the task chain.
    /// </summary>
    internal class RevertToSavedLayoutCommand : IRevertToSavedLayoutCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<RevertToSavedLayoutCommand>();

        /// <summary>
        /// Runs continuations that do no UI work, such as closing the workspace, waiting for area
        /// exit actions and calling the client service.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;
        /// <summary>
        /// Only its Scheduler is used, to run the flyout code on the UI thread.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly IWorkspaceAreasClosingManager _areasClosingManager;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly ICloseWorkspaceCommand _closeWorkspaceCommand;
        private readonly ILogContextProvider _logContextProvider;

        public RevertToSavedLayoutCommand(
            TaskScheduler backgroundTaskScheduler,
            TaskFactory uiTaskFactory,
            IFlyoutFactory flyoutFactory,
            IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
            IWorkspaceAreasClosingManager areasClosingManager,
            IWorkspaceClientService workspaceClientService,
            ICloseWorkspaceCommand closeWorkspaceCommand,
            ILogContextProvider logContextProvider)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _flyoutFactory = flyoutFactory;
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _areasClosingManager = areasClosingManager;
            _workspaceClientService = workspaceClientService;
            _closeWorkspaceCommand = closeWorkspaceCommand;
            _logContextProvider = logContextProvider;
        }

        public Task Execute(IWindow parentWindow, IWorkspaceManagerState state)
        {
            // Created before any work and disposed only in the last continuation, so log lines
            // from every later step carry the same correlation id.
            var loggingScope = _logContextProvider.CreateCorrelationIdContext(nameof(RevertToSavedLayoutCommand));

            Logger.Info("Reloading saved layout");
            IEnumerable<UiKey> runningTabsSnapshot;
            string workspaceName;
            // The snapshot is taken under the shared sync root and copied with ToArray, so later
            // changes to the active context's running tabs do not affect the confirmation step.
            lock (state.GetWorkspaceContextSyncRoot())
            {
                var activeWorkspaceContext = state.GetActiveWorkspaceContext();
                runningTabsSnapshot = activeWorkspaceContext.RunningTabIds.ToArray();
                workspaceName = activeWorkspaceContext.WorkspaceName;
            }

            return ShowConfirmation(parentWindow, workspaceName, runningTabsSnapshot)
                .ContinueWith(
                    openSavedLayoutTask =>
                    {
                        // Result is false when the user cancelled, when areas were already
                        // closing, or when the flyout returned Cancel; then nothing is closed.
                        if (!openSavedLayoutTask.Result)
                        {
                            return ThreadingExtensions.FalseTask;
                        }

                        // The saved layout is requested only after the close command's task
                        // finishes; Wait rethrows a close failure, so OpenSavedDesktopLayout is
                        // not called after a failed close.
                        return _closeWorkspaceCommand.Execute(state).ContinueWith(
                                closeWorkspaceTask =>
                                {
                                    closeWorkspaceTask.Wait();
                                    Logger.Info("Calling open saved desktop layout remotely");
                                    _workspaceClientService.OpenSavedDesktopLayout();
                                    return;
                                },
                                _backgroundTaskScheduler)
                            ;
                    },
                    _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(
                    t =>
                    {
                        // The scope is disposed before Wait, so it is released even when an
                        // earlier step faulted; Wait then rethrows, which faults the task returned
                        // to the caller.
                        loggingScope.Dispose();
                        t.Wait();
                    });
        }

        /// <summary>
        /// Resolves to true only when the user did not cancel and every area that reported a
        /// before-close result has finished its exit actions. It resolves to false on a cancel or
        /// when areas are already closing.
        /// </summary>
        private Task<bool> ShowConfirmation(
            IWindow parentWindow,
            string workspaceName,
            IEnumerable<UiKey> runningTabsSnapshot)
        {
            Logger.Info("Reloading saved layout");
            // Captured by both continuations. The first assigns the areas' results, and the second
            // reads them, which works only because the second runs after the first.
            var confirmations = Enumerable.Empty<AreaBeforeCloseResult>();
            return _areasClosingManager
                .PropagateOnBeforeClose(runningTabsSnapshot, workspaceName)
                .ContinueWith(
                    t =>
                    {
                        confirmations = t.Result;
                        var confirmationsArray = confirmations as AreaBeforeCloseResult[] ??
                                                 confirmations.ToArray();
                        // If any reporting area is already running closing actions, a completed
                        // Cancel result is returned instead of showing a second flyout; the next
                        // continuation turns it into false.
                        if (_areasClosingManager.AreAreasPerformClosingActions(confirmationsArray.Select(c => c.AreaId)))
                        {
                            Logger.Info("Some areas are already performing closing actions, cancelling close");
                            return FlyoutResult.Cancel.FromValue();
                        }

                        Logger.InfoFormat("Showing workspace close confirmation", workspaceName);
                        // The flyout is built from all the areas' results, so it can reflect what
                        // each area reported before the close.
                        var viewModel = _workspaceFlyoutViewModelFactory.CreateWorkspaceRevertFlyout(confirmationsArray);
                        return _flyoutFactory.Create(viewModel).ShowAsync(parentWindow);
                    },
                    _uiTaskFactory.Scheduler)
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(
                    confirmationResultTask =>
                    {
                        var confirmationResult = confirmationResultTask.Result;
                        Logger.InfoFormat("Confirmation result: {0}", confirmationResult.ReadableName);
                        // Only Cancel is treated as refusal here; any other flyout result
                        // continues to the exit-action wait.
                        if (confirmationResult.Equals(FlyoutResult.Cancel))
                        {
                            return ThreadingExtensions.FalseTask;
                        }

                        var actions = confirmations.ToArray();
                        // With no area results, for example an empty running-tab snapshot, the
                        // already completed TrueTask is used and the answer is true right away.
                        // Otherwise it waits for the listed areas' exit actions.
                        return (actions.Any()
                                ? _areasClosingManager.WaitForExitActions(actions.Select(action => action.AreaId))
                                : ThreadingExtensions.TrueTask)
                            .ContinueWith(
                                confirmationTask =>
                                {
                                    // Wait rethrows a failure from the exit-action wait, so the
                                    // result is never true after a failed wait.
                                    confirmationTask.Wait();
                                    return true;
                                },
                                _backgroundTaskScheduler);
                    },
                    _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler);
        }
    }
}
