/*
 * Removes one open window after the user confirms it in a flyout. Execute looks up the window's
 * component and controller, then asks the closing manager for the before-close state of each area.
 * On the background scheduler it marks the window as pending unload in the shared state and shows
 * the delete flyout on the UI thread. On Delete it waits for the areas' exit actions, force-closes
 * the window, drops its titles and saved entry, and notifies the workspace client service. Any
 * other answer, or areas that are already closing, withdraws the pending-unload mark and removes
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class RemoveWindowWithConfirmationCommand : IRemoveWindowWithConfirmationCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoveWindowWithConfirmationCommand>();
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly IWorkspaceAreasClosingManager _areasClosingManager;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWindowsWatcher _windowsWatcher;
        private readonly IUiRepository _uiRepository;

        public RemoveWindowWithConfirmationCommand(TaskScheduler backgroundTaskScheduler, TaskFactory uiTaskFactory,
            IFlyoutFactory flyoutFactory, IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
            IWorkspaceAreasClosingManager areasClosingManager, IWindowsTitleRegistry windowsTitleRegistry,
            IWorkspaceClientService workspaceClientService, IWindowsWatcher windowsWatcher, IUiRepository uiRepository)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _flyoutFactory = flyoutFactory;
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _areasClosingManager = areasClosingManager;
            _windowsTitleRegistry = windowsTitleRegistry;
            _workspaceClientService = workspaceClientService;
            _windowsWatcher = windowsWatcher;
            _uiRepository = uiRepository;
        }

        /// <summary>
        /// The resolved controller is used only to fetch the confirmation states, and the Guard
        /// call requires that lookup to succeed. The returned task covers the whole chain:
        /// confirmation states, dialog and removal.
        /// </summary>
        public Task Execute(IWindow window, IWorkspaceManagerState state)
        {
            var windowComponent = _windowsWatcher.GetComponent(window);
            Logger.WarnFormat("Trying to remove: {0}", windowComponent.ComponentKey);

            Guard.IsTrue(_uiRepository.TryResolveController(windowComponent.ComponentKey, out IMagnetoWindowComponentController controller),
                "Cannot find IMagnetoWindowComponentController");

            // The continuation reads confirmationStateTask.Result, so a faulted
            // GetWindowConfirmationState rethrows there and faults the returned task. Unwrap makes
            // the returned task finish only when the inner removal task finishes, not when it is
            // merely created.
            return _areasClosingManager.GetWindowConfirmationState(controller, state)
                .ContinueWith(confirmationStateTask =>
                        RemoveWindowWithConfirmation(window, windowComponent, confirmationStateTask.Result, state),
                    _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler);
        }

        private Task RemoveWindowWithConfirmation(IWindow window, IUiComponent windowComponent,
            IEnumerable<AreaBeforeCloseResult> confirmations, IWorkspaceManagerState state)
        {
            // The window is marked as pending unload before the dialog opens, so the state knows
            // about it while the user decides. The paths that do not remove the window undo this
            // mark, both here and in RemoveWindow's catch block.
            state.RegisterWindowToBeUnloaded(windowComponent.ComponentKey);
            return ShowConfirmationDialog(window, confirmations)
                .ContinueWith(confirmationResultTask =>
                {
                    // Only WorkspaceFlyoutResult.Delete leads to removal. Cancel, Close or any
                    // other result falls through to the unregister step.
                    if (confirmationResultTask.Result.Equals(WorkspaceFlyoutResult.Delete))
                    {
                        return RemoveWindow(window, windowComponent, state);
                    }

                    state.UnregisterWindowToBeUnloaded(windowComponent.ComponentKey);
                    // A completed task is returned so that Unwrap has an inner task to follow on
                    // the no-removal path.
                    return ThreadingExtensions.TrueTask;
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler);
        }

        private Task<FlyoutResult> ShowConfirmationDialog(IWindow window, IEnumerable<AreaBeforeCloseResult> confirmations)
        {
            // The sequence is materialised once because it is used three times: for the closing
            // check, for building the flyout and for waiting on exit actions.
            var areaBeforeCloseResults = confirmations as AreaBeforeCloseResult[] ?? confirmations.ToArray();
            // If any listed area is already running its closing actions, the dialog is skipped and
            // Cancel is returned. The caller then unregisters the window.
            if (_areasClosingManager.AreAreasPerformClosingActions(areaBeforeCloseResults.Select(c => c.AreaId)))
            {
                Logger.Info("Some areas are already performing closing actions, cancelling window operation");
                return ThreadingExtensions.FromValue(FlyoutResult.Cancel);
            }

            Logger.Info("Showing remove window dialog");
            // The flyout view model is built and shown on the UI thread. ShowAsync returns a task
            // of its own, which Unwrap flattens.
            return _uiTaskFactory.StartNew(() =>
                {
                    var vm = _workspaceFlyoutViewModelFactory.CreateWindowRemoveFlyout(window.Title,
                        areaBeforeCloseResults);
                    return _flyoutFactory.Create(vm).ShowAsync(window);
                })
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(confirmationResultTask =>
                {
                    FlyoutResult confirmationResult = confirmationResultTask.Result;
                    // On Delete, the same areas' exit actions must finish before Delete is passed
                    // on. Inside the continuation, t.Wait() rethrows a failure from
                    // WaitForExitActions, which faults the chain instead of returning Delete.
                    if (confirmationResult.Equals(WorkspaceFlyoutResult.Delete))
                    {
                        return _areasClosingManager.WaitForExitActions(areaBeforeCloseResults.Select(action => action.AreaId))
                            .ContinueWith<FlyoutResult>(t =>
                            {
                                t.Wait();
                                return confirmationResult;
                            }, _backgroundTaskScheduler);
                    }

                    // Non-Delete results pass through unchanged.
                    return ThreadingExtensions.FromValue(confirmationResult);
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler);
        }

        /// <summary>
        /// The close runs on the UI task factory. The cleanup runs as a background continuation
        /// after it.
        /// </summary>
        private Task RemoveWindow(IWindow window, IUiComponent windowComponent, IWorkspaceManagerState state)
        {
            return _uiTaskFactory.StartNew(() =>
                {
                    Logger.InfoFormat("Removing window: {0}", window.Title);
                    state.ForceWindowClose(windowComponent.ComponentKey);
                })
                .ContinueWith(closeTask =>
                {
                    try
                    {
                        // Wait rethrows a failure from ForceWindowClose. The catch block then
                        // runs, so the registry, workspace context and client are left untouched.
                        closeTask.Wait();
                        // Both the running and the saved title entries for this key are deleted.
                        _windowsTitleRegistry.DeleteRunning(windowComponent.ComponentKey);
                        _windowsTitleRegistry.DeleteSaved(windowComponent.ComponentKey);
                        // Changes to the workspace context are made under the sync root that the
                        // other commands use when they read or change the same context.
                        lock (state.GetWorkspaceContextSyncRoot())
                        {
                            WorkspaceContext activeWorkspaceContext = state.GetActiveWorkspaceContext();
                            activeWorkspaceContext.RemoveSavedWindow(windowComponent.ComponentKey);
                            activeWorkspaceContext.RefreshWorkspaceMenu();
                        }

                        // The client is notified only after the local registry and context no
                        // longer hold the window.
                        _workspaceClientService.WindowRemoved(windowComponent.ComponentKey);
                    }
                    catch (System.Exception e)
                    {
                        // The exception is logged and swallowed, so the returned task completes
                        // normally. The pending-unload mark is withdrawn because the window was
                        // not removed.
                        state.UnregisterWindowToBeUnloaded(windowComponent.ComponentKey);
                        Logger.Error("Error on removing window", e);
                    }
                }, _backgroundTaskScheduler);
        }
    }
}
