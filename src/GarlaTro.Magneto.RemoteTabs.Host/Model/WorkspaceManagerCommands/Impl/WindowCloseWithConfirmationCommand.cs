/*
 * Closes a workspace window after asking the user whether to save. Execute asks the areas closing
 * manager for the window's confirmation state and marks the window as being unloaded.
 * CloseWithConfirmation shows a flyout on the UI thread and then checks whether the window
 * changed. If nothing changed and no area asked to confirm, the flyout result is set to discard;
 * otherwise the flyout switches to save-as content. HandleSaveAsResult shows the flyout again
 * until the chosen title can be registered as running. Execute then runs the save or discard
 * command, or unmarks the window if the user backed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class WindowCloseWithConfirmationCommand : IWindowCloseWithConfirmationCommand
    {
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly IFlyoutFactory _flyoutFactory;
        /// <summary>
        /// UI-thread task factory used to create and show the flyout; its Scheduler also runs the
        /// continuations that touch view models and title controllers.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Scheduler for continuations that do no UI work: the confirmation state, the area exit
        /// waits, the layout comparison and the close commands.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly IUiRepository _uiRepository;
        private readonly IWorkspaceAreasClosingManager _areasClosingManager;
        private readonly IDiscardAndCloseWindowCommand _discardAndCloseWindowCommand;
        private readonly ISaveAndCloseWindowCommand _saveAndCloseWindowCommand;
        private readonly ILogContextProvider _logContextProvider;

        private static readonly ILog Logger = LogManager.GetLogger<WindowCloseWithConfirmationCommand>();

        public WindowCloseWithConfirmationCommand(
            IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
            IFlyoutFactory flyoutFactory,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            IWorkspaceClientService workspaceClientService,
            IWindowsTitleRegistry windowsTitleRegistry,
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            IUiRepository uiRepository,
            IWorkspaceAreasClosingManager areasClosingManager,
            IDiscardAndCloseWindowCommand discardAndCloseWindowCommand,
            ISaveAndCloseWindowCommand saveAndCloseWindowCommand,
            ILogContextProvider logContextProvider)
        {
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _flyoutFactory = flyoutFactory;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _workspaceClientService = workspaceClientService;
            _windowsTitleRegistry = windowsTitleRegistry;
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _uiRepository = uiRepository;
            _areasClosingManager = areasClosingManager;
            _discardAndCloseWindowCommand = discardAndCloseWindowCommand;
            _saveAndCloseWindowCommand = saveAndCloseWindowCommand;
            _logContextProvider = logContextProvider;
        }

        /// <summary>
        /// Returns void: the close runs as a detached task chain, so a caller cannot observe when,
        /// or whether, the window actually closed.
        /// </summary>
        public void Execute(UiKey windowId, IWorkspaceManagerState state)
        {
            // The scope stays open until the last continuation of the chain disposes it, so it
            // spans the asynchronous steps below and not just this method's synchronous part.
            IDisposable loggingScope =
                _logContextProvider.CreateCorrelationIdContext(nameof(WindowCloseWithConfirmationCommand));

            Logger.InfoFormat("Trying to save and close window: {0}", windowId);

            // Both controllers are resolved before any asynchronous work starts, so a missing
            // controller is reported through Guard on the calling thread.
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out IMagnetoWindowComponentController magnetoWindowComponent),
                "Cannot find IMagnetoWindowComponentController");
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out IWindow window), "Cannot find IWindow");

            _areasClosingManager.GetWindowConfirmationState(magnetoWindowComponent, state)
                .ContinueWith(confirmationStateTask =>
                {
                    // The antecedent has completed here; if it faulted, reading Result rethrows
                    // and the later steps, which use Result too, do not run the close commands.
                    var confirmations = confirmationStateTask.Result;
                    // The window is registered for unloading before the flyout appears. It is
                    // unregistered again only when the user cancels or closes the flyout.
                    state.RegisterWindowToBeUnloaded(windowId);

                    Logger.InfoFormat("Unloading window: {0}, confirmations requested: {1}", windowId,
                        confirmations.Any());
                    Task<FlyoutResult> t =
                        CloseWithConfirmation(windowId, confirmations, window, magnetoWindowComponent.GetTitle());

                    // Returns a task of a task. With the outer continuation the chain nests three
                    // levels, and the two Unwrap calls below flatten it before the logging scope
                    // is disposed.
                    return t.ContinueWith(_ =>
                        {
                            var confirmationResult = t.Result;
                            // Cancel and Close both mean the user backed out: the window stays
                            // open, its unload registration is removed and TrueTask stands in for
                            // the command's task.
                            if (confirmationResult.Equals(FlyoutResult.Cancel) ||
                                confirmationResult.Equals(FlyoutResult.Close))
                            {
                                state.UnregisterWindowToBeUnloaded(windowId);
                                return ThreadingExtensions.TrueTask;
                            }

                            if (confirmationResult.Equals(WorkspaceFlyoutResult.SaveAndExit))
                            {
                                return state.WrapInWorkspaceActionsAwareScope(
                                    _saveAndCloseWindowCommand.Execute(state, windowId), "closing window with save");
                            }

                            // Any other result goes to the discard command, including
                            // DiscardAndExit, which is set without user input when nothing
                            // changed.
                            return state.WrapInWorkspaceActionsAwareScope(
                                _discardAndCloseWindowCommand.Execute(state, windowId),
                                "closing window without save");
                        },
                        _backgroundTaskScheduler);
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(_ => loggingScope.Dispose());
        }

        /// <summary>
        /// Produces the flyout result that decides how Execute closes the window. By then any area
        /// exit actions have been awaited, unless the result is Cancel or Close.
        /// </summary>
        private Task<FlyoutResult> CloseWithConfirmation(UiKey windowId, IEnumerable<AreaBeforeCloseResult> confirmations, IWindow window, string title)
        {
            // Materialized once because the sequence is enumerated several times in the
            // continuations below.
            AreaBeforeCloseResult[] areaBeforeCloseResults = confirmations as AreaBeforeCloseResult[] ?? confirmations.ToArray();

            // If any of the areas is already running closing actions, Cancel is returned without
            // showing a flyout, and Execute then unregisters the window.
            if (_areasClosingManager.AreAreasPerformClosingActions(areaBeforeCloseResults.Select(c => c.AreaId)))
            {
                Logger.Info("Some areas are already performing closing actions, cancelling window operation");
                return FlyoutResult.Cancel.FromValue();
            }

            // Resolved on the background thread before any UI work is queued; the title
            // controllers are needed only once the user chooses to save.
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out IMagnetoWindowComponentController magnetoWindowComponent), "Cannot find IMagnetoWindowComponentController");
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out ITitleOverrideController titleOverrideController), "Cannot find ITitleOverrideController");
            Guard.IsTrue(_uiRepository.TryResolveController(windowId, out ISafeWindowController safeWindowController), "Cannot find ISafeWindowController");

            // Both are assigned inside the UI lambda and read by later continuations.
            // saveAsViewModel stays null when the result was set automatically, which
            // HandleSaveAsResult checks before using it.
            IWindowSaveAsFlyoutVm saveAsViewModel = null;
            System.Func<Task<FlyoutResult>> showFlyoutFunc = null;

            // The flyout is shown first, and change detection then decides what the already
            // visible flyout should hold, so the user is not left waiting without feedback.
            return _uiTaskFactory.StartNew(() =>
            {
                    var confirmationViewModel = _workspaceFlyoutViewModelFactory.CreateCollectingChangesOnSaveFlyout();
                    IFlyout confirmationFlyout = _flyoutFactory.Create(confirmationViewModel);

                    // Keeping the show call in a delegate lets the title-conflict retry show the
                    // same flyout again and await its new result.
                    showFlyoutFunc = () => confirmationFlyout.ShowAsync(window);
                    Task<FlyoutResult> showFlyoutTask = showFlyoutFunc();

                    (magnetoWindowComponent.IsChanged
                        ? ThreadingExtensions.TrueTask
                        : IsWindowLayoutDtoChanged(windowId))
                        .ContinueWith(t =>
                            {
                                // A true IsChanged skips the layout comparison entirely. A
                                // cancelled or failed comparison counts as changed, so the save-as
                                // content is shown instead of closing without asking.
                                var isWindowChanged = false;
                                if (t.IsCanceled)
                                {
                                    Logger.WarnFormat("Layout change detection cancelled for windowId '{0}'", windowId.ToString());
                                    isWindowChanged = true;
                                }
                                else if (t.Exception != null)
                                {
                                    Logger.WarnFormat("Layout change detection failed for windowId '{0}'", t.Exception, windowId.ToString());
                                    isWindowChanged = true;
                                }
                                else
                                {
                                    isWindowChanged = t.Result;
                                }

                                // Example: IsChanged is false, the layout comparison returns false
                                // and there are zero area confirmations, so the result becomes
                                // DiscardAndExit. Any change, or even one confirmation, leads to
                                // the save-as content instead.
                                if (!isWindowChanged && !areaBeforeCloseResults.Any())
                                {
                                    // close window
                                    confirmationViewModel.SetFlyoutResult(WorkspaceFlyoutResult.DiscardAndExit);
                                    return;
                                }

                                // Assigned to the captured variable so that the title handling
                                // below can read and update the title the user entered.
                                saveAsViewModel =
                                   _workspaceFlyoutViewModelFactory.BuildSaveAsViewModel(areaBeforeCloseResults, windowId, title);
                                var saveAsGenericContentModel =
                                    _workspaceFlyoutViewModelFactory.CreateWindowCloseFlyoutContent(saveAsViewModel);

                                // Updates the existing confirmation flyout with new content
                                confirmationViewModel.SetGenericContent(saveAsGenericContentModel);
                                return;
                            },
                            _uiTaskFactory.Scheduler);

                    // The flyout task is returned, not the change-detection task, so the chain
                    // waits for the flyout result whether the user chose it or it was set
                    // automatically.
                    return showFlyoutTask;
                })
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(t =>
                    {
                        // The comparison ignores case, so a title that differs from the current
                        // safe title only in letter case leaves the override untouched.
                        Action onTitleValidAction = (() =>
                        {
                            // set title override if title does not differ only by case
                            if (!safeWindowController.TitleSafe.Equals(saveAsViewModel.WindowTitle,
                                StringComparison.InvariantCultureIgnoreCase))
                            {
                                titleOverrideController.SetTitleOverride(saveAsViewModel.WindowTitle);
                            }
                        });

                        // Replaces the entered title with a unique name from the registry and
                        // shows the flyout again, returning the result of that new showing.
                        Func<Task<FlyoutResult>> onTitleInvalidAction = (() =>
                        {
                            saveAsViewModel.WindowTitle = _windowsTitleRegistry.GetUniqueName(windowId, saveAsViewModel.WindowTitle);
                            return showFlyoutFunc(); // returns flyout result w/ changed title
                        });

                        // Runs on the UI scheduler because it may reshow the flyout and set the
                        // title override.
                        return HandleSaveAsResult(t, windowId, saveAsViewModel,
                            onTitleValidAction, onTitleInvalidAction);
                    }, _uiTaskFactory.Scheduler) // Continue in UI thread in order not to block confirmation ui unnecessarily
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(confirmationResultTask =>
                    {
                        // Any result other than Cancel or Close means the window will close, so
                        // the areas' exit actions are awaited before the result moves on.
                        var confirmationResult = confirmationResultTask.Result;
                        if (!confirmationResult.Equals(FlyoutResult.Cancel) &&
                            !confirmationResult.Equals(FlyoutResult.Close))
                        {
                            // Wait for the areas to signal that they are ready to close
                            return _areasClosingManager
                                .WaitForExitActions(areaBeforeCloseResults.Select(action => action.AreaId))
                                .ContinueWith(t =>
                                    {
                                        // Wait rethrows if WaitForExitActions faulted, so a
                                        // failing area faults this step instead of passing the
                                        // result on.
                                        t.Wait();
                                        return confirmationResult;
                                    }, // Ensure scheduler is the bg one, since
                                    _backgroundTaskScheduler); // no page or section or window should know about ui scheduler
                        }

                        // Cancel and Close skip the area wait and are wrapped in an already
                        // completed task.
                        return confirmationResult.FromValue();
                    }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler)
                .LogAndIgnoreExceptions(Logger, "Exception on closing window");
        }

        /// <summary>
        /// Handles a save request by registering the title as running, recursing through repeated
        /// flyouts while the title is taken. Example: the entered title is already running,
        /// TrySetRunning fails, a unique name is set, the flyout is shown again, and that result
        /// re-enters here until registration succeeds or the user picks something other than
        /// saving.
        /// </summary>
        private Task<FlyoutResult> HandleSaveAsResult(Task<FlyoutResult> flyoutResultTask, UiKey windowId, IWindowSaveAsFlyoutVm saveAsViewModel,
            Action onTitleValidAction, Func<Task<FlyoutResult>> onTitleInvalidAction)
        {
            // Reading Result does not block, because each caller passes the antecedent of a
            // continuation, which has already completed.
            if (flyoutResultTask.Result.Equals(WorkspaceFlyoutResult.SaveAndExit) && saveAsViewModel != null)
            {
                // if title is unchanged, it is running under the hood already, so just return
                if (_windowsTitleRegistry.TrySetRunning(windowId, saveAsViewModel.WindowTitle))
                {
                    // The title is registered, so the override is applied and the original flyout
                    // result goes on unchanged.
                    onTitleValidAction();
                    return flyoutResultTask;
                }

                saveAsViewModel.WindowTitle = _windowsTitleRegistry.GetUniqueName(windowId, saveAsViewModel.WindowTitle);

                // If title is invalid, try again and return nested task
                return onTitleInvalidAction()
                    .ContinueWith(t => HandleSaveAsResult(t, windowId, saveAsViewModel, onTitleValidAction,
                            onTitleInvalidAction),
                        _uiTaskFactory.Scheduler)
                    .Unwrap(_backgroundTaskScheduler);
            }

            // Results other than SaveAndExit, and automatic results with no save-as view model,
            // pass through unchanged.
            return flyoutResultTask;
        }

        /// <summary>
        /// Reports whether the window's stored layout differs from its current one. The layout is
        /// collected first and then compared by the client service; if collection is cancelled,
        /// fails or yields null, true is returned.
        /// </summary>
        private Task<bool> IsWindowLayoutDtoChanged(UiKey windowId)
        {
            return _workspaceLayoutProvider.CollectWindowById(windowId, true)
                .ContinueWith(windowLayoutsTask =>
                    {
                        if (windowLayoutsTask.IsCanceled || windowLayoutsTask.Exception != null ||
                            windowLayoutsTask.Result == null)
                        {
                            Logger.WarnFormat("No windows found while collecting windows layout by windowId '{0}'", windowId.ToString());
                            // Treating an uncollectable layout as changed makes the caller show
                            // the save-as content rather than discard silently.
                            return ThreadingExtensions.TrueTask;
                        }

                        WindowLayoutData windowLayoutData = windowLayoutsTask.Result;
                        // FromAsync turns the service's Begin/End pair into a task. A new factory
                        // bound to the background scheduler keeps that work off the UI thread.
                        return new TaskFactory(_backgroundTaskScheduler)
                            .FromAsync(
                                _workspaceClientService.BeginCheckWindowsLayoutsIsChangedAsync,
                                    _workspaceClientService.EndCheckWindowsLayoutsIsChangedAsync,
                                    new[] { windowLayoutData },
                                    null);
                    }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler);
        }
    }
}
