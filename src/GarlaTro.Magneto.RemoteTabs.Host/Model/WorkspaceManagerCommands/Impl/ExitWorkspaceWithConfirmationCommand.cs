/*
 * Runs the exit-workspace flow as one background task chain. The chain resolves to true when the
 * workspace was exited, and to false when the user or a concurrent close cancelled it. Execute
 * first snapshots the active workspace context under its sync root and lets areas react before
 * close. It then collects the running window layout, builds a close or switch dialog view model,
 * and asks the workspace client service whether the layout changed. Only a changed layout shows a
 * flyout, on the UI scheduler, while an unchanged one goes straight to discard-and-exit. The
 * chosen result then drives an optional rename, the exit command and an optional shutdown request,
 * all inside a correlation-id logging scope.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class ExitWorkspaceWithConfirmationCommand : IExitWorkspaceWithConfirmationCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<ExitWorkspaceWithConfirmationCommand>();
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly GarlaTro.Magneto.RemoteTabs.Contracts.IWorkspaceClientService _workspaceClientService;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly IWorkspaceAreasClosingManager _areasClosingManager;
        private readonly IExitCommand _exitCommand;
        private readonly IUiRepository _uiRepository;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
        private readonly ILayoutsTitleRegistry _layoutsTitleRegistry;
        /// <summary>
        /// Parsed once at construction from the configured string. It seeds the close dialog, and
        /// it is also what gets persisted when no close dialog was built.
        /// </summary>
        private readonly DontAskExitChoice _rememberedDontAskExitChoice;
        private readonly GarlaTro.Contracts.Logging.ILogContextProvider _logContextProvider;

        public ExitWorkspaceWithConfirmationCommand(TaskScheduler backgroundTaskScheduler,
            Magneto.RemoteTabs.Contracts.IWorkspaceClientService workspaceClientService,
            IFlyoutFactory flyoutFactory,
            IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
            IWorkspaceAreasClosingManager areasClosingManager,
            IExitCommand exitCommand,
            IUiRepository uiRepository,
            TaskFactory uiTaskFactory,
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            ILayoutsTitleRegistry layoutsTitleRegistry,
            ILogContextProvider logContextProvider,
            string rememberedDontAskExitChoice)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _workspaceClientService = workspaceClientService;
            _flyoutFactory = flyoutFactory;
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _areasClosingManager = areasClosingManager;
            _exitCommand = exitCommand;
            _uiRepository = uiRepository;
            _uiTaskFactory = uiTaskFactory;
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _layoutsTitleRegistry = layoutsTitleRegistry;
            _logContextProvider = logContextProvider;
            // The parse ignores case, so text that differs from a member name only in case still
            // matches, and numeric text also parses; null or unrecognised text falls back to None.
            if (!Enum.TryParse(rememberedDontAskExitChoice, true, out _rememberedDontAskExitChoice))
            {
                _rememberedDontAskExitChoice = DontAskExitChoice.None;
            }
        }
        
        /// <summary>
        /// A null parentWindowId shows the flyout without a parent. requestShutdown adds a shutdown
        /// request only after a completed exit. layoutDialogType picks the close dialog for
        /// Shutdown and the switch dialog for any other value.
        /// </summary>
        public Task<bool> Execute(IWorkspaceManagerState state, UiKey? parentWindowId, bool requestShutdown, CloseLayoutDialogType layoutDialogType = CloseLayoutDialogType.Shutdown)
        {
            // Add logging scope for correlation ID
            var loggingScope = _logContextProvider.CreateCorrelationIdContext(nameof(CloseWorkspaceCommand));
            
            // do not access UI within this call, it runs in background thread
            IWindow parentWindow = ResolveWindow(parentWindowId);

            UiKey[] runningTabIdsSnapshot;
            UiKey[] runningWindowsSnapshot;
            string workspaceName;
            KeyValuePair<UiKey, string> currentLayout;

            // The snapshot is taken under the same lock that UpdateLayoutName uses, and the id
            // collections are copied to arrays. Later steps therefore work on a fixed view even if
            // the context changes while the dialog is open.
            lock (state.GetWorkspaceContextSyncRoot())
            {
                var workspaceContext = state.GetActiveWorkspaceContext();
                runningTabIdsSnapshot = workspaceContext.RunningTabIds.ToArray();
                workspaceName = workspaceContext.WorkspaceName;
                currentLayout = workspaceContext.GetCurrentLayout();
                runningWindowsSnapshot = workspaceContext.RunningWindowIds.ToArray();
            }

            Logger.InfoFormat("Exiting workspace requested: {0}. Showing confirmation if needed", workspaceName);
            
            // These two locals are written inside one continuation and read by later ones. The
            // view model stays null only on the early-cancel path, and that path returns before
            // the view model is read.
            WindowLayoutData[] collectedRunningLayout = null;
            IChangeLayoutNameFlyout changeLayoutNameFlyoutViewModel = null;

            return _areasClosingManager.PropagateOnBeforeClose(runningTabIdsSnapshot, workspaceName)
                .ContinueWith(confirmationsTask =>
                {
                    var confirmations = confirmationsTask.Result;

                    // If any area that answered the before-close propagation is already running
                    // closing actions, the chain resolves to Cancel. It then collects no windows,
                    // shows no dialog, and Execute's task ends with false.
                    if (_areasClosingManager.AreAreasPerformClosingActions(confirmations.Select(c => c.AreaId))) // Some one else is already closing, so we are not on this
                    {
                        Logger.Info("Some areas are already performing closing actions, cancelling exit workspace");
                        return FlyoutResult.Cancel.FromValue();
                    }

                    // Collects layout data only for the window ids in the snapshot taken above.
                    return _workspaceLayoutProvider.CollectWindows(new HashSet<UiKey>(runningWindowsSnapshot), true)
                        .ContinueWith(t =>
                        {
                            collectedRunningLayout = t.Result;

                            // SC-2938 - Switch between saved layouts
                            if (layoutDialogType == CloseLayoutDialogType.Shutdown)
                            {
                                // Shutdown gets the close dialog, seeded with the remembered
                                // "don't ask" choice. Every other dialog type gets the switch
                                // dialog, which carries no such choice.
                                changeLayoutNameFlyoutViewModel =
                                    CreateCloseLayoutViewModel(currentLayout, confirmations, collectedRunningLayout, layoutDialogType, _rememberedDontAskExitChoice);
                            }
                            else
                            {
                                // The switch/bookmark layout dialog doesn't alter (ask and don't atsk)
                                changeLayoutNameFlyoutViewModel =
                                    CreateSwitchLayoutViewModel(currentLayout, confirmations, collectedRunningLayout, layoutDialogType);
                            }

                            return GetExitConfirmation(collectedRunningLayout, parentWindow, confirmations,
                                changeLayoutNameFlyoutViewModel);

                        }, _backgroundTaskScheduler)
                        .Unwrap(_backgroundTaskScheduler);
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(confirmationResultTask =>
                {
                    var confirmationResult = confirmationResultTask.Result;

                    // Cancel from either source, a concurrent close or the user dismissing the
                    // flyout, ends here with false. It skips both the exit command and the
                    // shutdown request.
                    if (confirmationResult.Equals(FlyoutResult.Cancel))
                    {
                        Logger.Info("Exit Workspace cancelled");
                        return ThreadingExtensions.FalseTask;
                    }

                    // Only SaveAndExit renames the layout. DiscardAndExit, including the automatic
                    // one for an unchanged layout, still passes the dialog's layout name to the
                    // exit command but leaves the stored layout titles untouched.
                    bool needToSaveTheLayout = confirmationResult.Equals(WorkspaceFlyoutResult.SaveAndExit);

                    var layoutName = changeLayoutNameFlyoutViewModel.LayoutName;
                    if (needToSaveTheLayout)
                    {
                        UpdateLayoutName(state, layoutName, currentLayout);
                    }

                    // SC-2938 Compute the effective "don't ask" choice; only meaningful when the close layout dialog was shown
                    var dontAskChoiceToPersist = _rememberedDontAskExitChoice;
                    // Only the close dialog carries a user "don't ask" choice, so after a switch
                    // dialog the remembered value is persisted unchanged.
                    if (changeLayoutNameFlyoutViewModel is ICloseLayoutFlyoutVm closeFlyout)
                    {
                        dontAskChoiceToPersist = closeFlyout.DontAskExitChoice;
                    }

                    return _exitCommand.Execute(state, needToSaveTheLayout, layoutName, collectedRunningLayout, dontAskChoiceToPersist)
                        .ContinueWith(t =>
                        {
                            // Wait rethrows a faulted exit as an AggregateException, so a failed
                            // exit faults the chain and no shutdown is requested.
                            t.Wait();

                            if (requestShutdown)
                            {
                                Logger.Info("Toolbar shutdown requested after workspace exit");
                                _workspaceClientService.RequestShutdown();
                            }

                            return true;
                        }, _backgroundTaskScheduler);
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler)
                .ContinueWith(t =>
                {
                    // Dispose logging scope
                    loggingScope.Dispose();
                    // With no options this continuation runs whether the chain succeeded or
                    // failed, so the logging scope is disposed in both cases. Result then rethrows
                    // any fault to the caller.
                    return t.Result;
                });
        }

        /// <summary>
        /// A null name changes nothing. Otherwise it renames the layout that was current when
        /// Execute took its snapshot, keyed by that snapshot's tab id, and updates the title
        /// registry inside the same lock so the context and the title stay in step.
        /// </summary>
        private void UpdateLayoutName(IWorkspaceManagerState state, string layoutName, KeyValuePair<UiKey, string> currentLayout)
        {
            if (layoutName == null)
            {
                return;
            }

            lock (state.GetWorkspaceContextSyncRoot())
            {
                var workspaceContext = state.GetActiveWorkspaceContext();

                UiKey tabId = currentLayout.Key;

                workspaceContext.UpdateLayouts(new Dictionary<UiKey, string>
                {
                    { tabId, layoutName }
                });

                _layoutsTitleRegistry.CoerceAndSetTitle(tabId, layoutName);
            }
        }

        private ICloseLayoutFlyoutVm CreateCloseLayoutViewModel(
            KeyValuePair<UiKey, string> currentLayout,
            AreaBeforeCloseResult[] confirmations,
            WindowLayoutData[] collectedRunningLayout,
            CloseLayoutDialogType layoutDialogType, 
            DontAskExitChoice dontAskChoice)
        {
            // The validation delegate checks a proposed name against the title registry for the
            // snapshot's layout key. The boolean tells the factory whether no running windows were
            // collected, so an empty collected array passes true.
            return _workspaceFlyoutViewModelFactory.CreateCloseLayoutViewModel(
                currentLayout.Value, layoutName => _layoutsTitleRegistry.IsValid(currentLayout.Key, layoutName),
                confirmations,
                collectedRunningLayout.Length == 0,dontAskChoice);
        }

        private ISwitchLayoutFlyoutVm CreateSwitchLayoutViewModel(
            KeyValuePair<UiKey, string> currentLayout,
            AreaBeforeCloseResult[] confirmations,
            WindowLayoutData[] collectedRunningLayout,
            CloseLayoutDialogType layoutDialogType)
        {
            // SWITCH TO dialog: gets a specific dialog title, either "switch to new" or "switch layouts".
            string switchLayoutFlyoutTitle = layoutDialogType == CloseLayoutDialogType.SwitchToNewLayout
                ? "Switch to a new layout"
                : "Switch to another layout";

            return _workspaceFlyoutViewModelFactory.CreateSwitchLayoutViewModel(
                currentLayout.Value, layoutName => _layoutsTitleRegistry.IsValid(currentLayout.Key, layoutName),
                confirmations, switchLayoutFlyoutTitle);
        }

        private Task<FlyoutResult> GetExitConfirmation(
            WindowLayoutData[] runningWindows,
            IWindow parentWindow,
            AreaBeforeCloseResult[] confirmations,
            IChangeLayoutNameFlyout changeLayoutNameFlyoutViewModel)
        {
            // Asks the service whether the collected layout differs from the saved one. False
            // short-circuits to DiscardAndExit without showing anything, and true opens the
            // flyout. The deciding continuation runs on the UI scheduler because it may create and
            // show the flyout.
            return IsNeedToSaveRunningLayout(runningWindows)
                .ContinueWith(a =>
                {
                    if (!a.Result)
                    {
                        Logger.Info("Running layout is not changed against the saved one. Chosen action is 'DiscardAndExit'");
                        return WorkspaceFlyoutResult.DiscardAndExit.FromValue<FlyoutResult>();
                    }

                    Logger.InfoFormat("Running layout is changed. Asking for confirmation. Is layout empty: {0}", runningWindows.Length == 0);
                    // We are running always in ui, so no need to schedule invocation into UI thread
                    return AskMultiWindowConfirmation(parentWindow, confirmations, changeLayoutNameFlyoutViewModel);
                }, _uiTaskFactory.Scheduler)
                .Unwrap(_backgroundTaskScheduler);
        }

        private Task<bool> IsNeedToSaveRunningLayout(WindowLayoutData[] runningWindows)
        {
            // Adapts the service's Begin/End pair into a Task, passing the collected windows as
            // the single argument and no state object.
            return new TaskFactory(_backgroundTaskScheduler)
                .FromAsync(
                    _workspaceClientService.BeginIsNeedToSaveRunningLayoutAsync,
                    _workspaceClientService.EndIsNeedToSaveRunningLayoutAsync,
                    runningWindows,
                    null);
        }

        private Task<FlyoutResult> AskMultiWindowConfirmation(
            IWindow parentWindow, 
            AreaBeforeCloseResult[] areaBeforeCloseResults,
            IChangeLayoutNameFlyout changeLayoutNameFlyoutViewModel)
        {
            return ShowConfirmationFlyout(parentWindow, changeLayoutNameFlyoutViewModel)
                .ContinueWith(confirmationResultTask =>
                {
                    var confirmationResult = confirmationResultTask.Result;

                    // Waits for area exit actions only after the user confirmed, and only when
                    // some area answered the before-close propagation. An empty answer list
                    // returns the choice at once.
                    if (confirmationResult.Equals(FlyoutResult.Cancel) || areaBeforeCloseResults.Length == 0 )
                    {
                        return confirmationResult.FromValue();
                    }

                    return _areasClosingManager.WaitForExitActions(areaBeforeCloseResults.Select(c => c.AreaId))
                        .ContinueWith(waitTask =>
                        {
                            // Wait turns a failed wait into a fault of this task. On success, the
                            // user's original choice is passed on unchanged.
                            waitTask.Wait();
                            return confirmationResult;
                        }, _backgroundTaskScheduler);
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler);
        }

        private Task<FlyoutResult> ShowConfirmationFlyout(IWindow parentWindow, IChangeLayoutNameFlyout changeLayoutNameFlyoutViewModel)
        {
            // Wraps the layout-name view model in the exit flyout view model before the flyout is
            // created.
            IFlyoutViewModel flyoutViewModel = 
                _workspaceFlyoutViewModelFactory.CreateExitWorkspaceChangeLayoutNameFlyout(changeLayoutNameFlyoutViewModel);
            var flyout = _flyoutFactory.Create(flyoutViewModel);

            // parentWindow is null when no id was given or the id could not be resolved. The
            // callback hands the flyout's window handle to the service so it can be brought to the
            // foreground.
            return flyout.ShowAsync(
                parentWindow, null,
                hwnd =>
                {
                    _workspaceClientService.RequestSetForeground(hwnd);
                });
        }

        private IWindow ResolveWindow(UiKey? windowId)
        {
            IWindow window = null;
            // A missing id yields null without logging. An id that does not resolve is logged as a
            // warning and also yields null.
            if (windowId.HasValue && !_uiRepository.TryResolveController(windowId.Value, out window))
            {
                Logger.WarnFormat("Cannot find window with Id: {0}", windowId);
            }
            return window;
        }
    }
}
