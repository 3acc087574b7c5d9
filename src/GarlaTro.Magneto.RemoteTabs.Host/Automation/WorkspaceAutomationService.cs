/*
 * Exposes the host's workspace to automation clients as a WCF service. It can read and drive the
 * active flyout, open ribbons, retitle windows and tabs, perform docking drops, list a window's
 * tabs, and read or execute layout menu items. Most Begin methods start their work on the UI task
 * factory and adapt the resulting task to the Begin/End pattern with ToApm; each matching End
 * method passes the IAsyncResult to TaskHelper.EndAsyncResultTask with a logger and an error
 * message. Layout menu calls first run TryPropagateMenu on the background scheduler to make the
 * window active, then read the menu view models on the UI scheduler. The ribbon and what's-new
 * calls are fire-and-forget, and GetWindowTabs runs synchronously on the calling thread.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Automation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using Common.Logging;
    using Contracts;
    using Contracts.Automation;
    using Contracts.Automation.Flyout;
    using Host.Threading;
    using GarlaTro.UI.Contracts.Flyout;
    using GarlaTro.UI.Contracts.Layout;
    using GarlaTro.UI.Contracts.Menuitem;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;
    using GarlaTro.UI.Contracts.Modularity.Controllers;
    using GarlaTro.UI.Modularity;
    using Xceed.Wpf.AvalonDock.Controls;
    using Xceed.Wpf.AvalonDock.Docking.Contracts;

    /// <summary>
    /// WCF creates one instance for all clients, lets calls run concurrently on several threads and
    /// does not marshal them to a synchronization context. Because of that, any work that touches
    /// view models or controllers is pushed through _uiTaskFactory explicitly. Exception details
    /// are also included in the faults returned to clients.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false,
        IncludeExceptionDetailInFaults = true)]
    public class WorkspaceAutomationService : IWorkspaceAutomationService
    {
        /// <summary>
        /// A single static logger used for warnings and passed to TaskHelper with each operation's
        /// error message.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceAutomationService>();

        private readonly IDockingApi _dockingApi;

        private readonly IFlyoutFactory _flyoutFactory;

        private readonly IUiRepository _uiRepository;

        /// <summary>
        /// Every read or write of flyouts, commands and title controllers is started through this
        /// factory. Its Scheduler also runs the layout menu continuations.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;

        /// <summary>
        /// Passed to every ToApm call. It also backs the TaskFactory in TryPropagateMenu, so that
        /// method's blocking sleeps stay off the UI factory.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        private readonly IWorkspaceService _workspaceService;

        /// <summary>
        /// Every dependency is guarded against null. Because the service is a single instance,
        /// these objects are shared by all concurrent calls for the host's lifetime.
        /// </summary>
        public WorkspaceAutomationService(
            IDockingApi dockingApi,
            IFlyoutFactory flyoutFactory,
            IUiRepository uiRepository,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            IWorkspaceService workspaceService)
        {
            Guard.ArgumentIsNotNull(dockingApi, nameof(dockingApi));
            Guard.ArgumentIsNotNull(flyoutFactory, nameof(flyoutFactory));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            Guard.ArgumentIsNotNull(workspaceService, nameof(workspaceService));

            this._dockingApi = dockingApi;
            this._flyoutFactory = flyoutFactory;
            this._uiRepository = uiRepository;
            this._uiTaskFactory = uiTaskFactory;
            this._backgroundTaskScheduler = backgroundTaskScheduler;
            this._workspaceService = workspaceService;
        }

        /// <summary>
        /// Runs on the UI factory. It returns null when no flyout is open; otherwise it returns the
        /// adapter's descriptor, with a synthetic Close action appended when the flyout shows a
        /// close button.
        /// </summary>
        public IAsyncResult BeginGetActiveFlyoutAsync(AsyncCallback callback, object asyncState)
        {
            return this._uiTaskFactory
                .StartNew(() =>
                    {
                        var flyout = this._flyoutFactory.ActiveFlyout;

                        if (flyout == null)
                        {
                            return null;
                        }

                        // A new adapter factory is built per call. The descriptor depends only on
                        // the flyout that is active at the moment this task runs.
                        var result = new FlyoutAdapters.FlyoutAutomationAdapterFactory()
                                .CreateFlyoutAutomationAdapter(flyout)
                                .GetDescriptorDto();

                        // The Close entry uses FlyoutResult.Close.Key as its Id.
                        // BeginExecuteFlyoutActionAsync recognises that same id and closes the
                        // flyout, so the two methods must agree on this key.
                        if (flyout.ViewModel.IsCloseButtonVisible)
                        {
                            var closeFlyoutAction = new FlyoutActionAutomationDto
                            {
                                Id = FlyoutResult.Close.Key,
                                Text = "Close",
                                IsPrimary = false
                            };

                            // Concat is lazy, so the combined sequence is only enumerated when
                            // Actions is read, for example during serialization.
                            result.Actions = result.Actions.Concat(new[] { closeFlyoutAction });
                        }

                        return result;
                    }).
                    ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        /// <summary>
        /// Pairs with BeginGetActiveFlyoutAsync. A null descriptor from the task means no flyout
        /// was open.
        /// </summary>
        public FlyoutAutomationDescriptorDto EndGetActiveFlyoutAsync(IAsyncResult completedTask)
        {
            return TaskHelper.EndAsyncResultTask<FlyoutAutomationDescriptorDto>(
                completedTask,
                Logger,
                "Error while getting active flyout");
        }

        /// <summary>
        /// Looks up the active flyout on the UI factory when the task runs, not when Begin is
        /// called. With no flyout, the InvalidOperationException faults the task, so it reaches the
        /// client through the End call.
        /// </summary>
        public IAsyncResult BeginExecuteFlyoutActionAsync(Guid actionId, AsyncCallback callback, object asyncState)
        {
            return this._uiTaskFactory
                .StartNew(() =>
                    {
                        var flyout = this._flyoutFactory.ActiveFlyout;

                        if (flyout == null)
                        {
                            throw new InvalidOperationException("Cannot execute action on closed flyout");
                        }

                        // The synthetic Close id advertised by BeginGetActiveFlyoutAsync is
                        // handled here by running the view model's CloseWindow command. It only
                        // applies while the close button is visible; otherwise the id goes to the
                        // adapter like any other action id.
                        if (actionId == FlyoutResult.Close.Key && flyout.ViewModel.IsCloseButtonVisible)
                        {
                            flyout.ViewModel.CloseWindow.Execute(null);
                            return;
                        }

                        new FlyoutAdapters.FlyoutAutomationAdapterFactory()
                            .CreateFlyoutAutomationAdapter(flyout)
                            .ExecuteAction(actionId);
                    })
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public void EndExecuteFlyoutActionAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Failed to execute flyout action");
        }

        /// <summary>
        /// Same shape as BeginExecuteFlyoutActionAsync, but it forwards commandId to the adapter's
        /// ExecuteInternalCommand with no special Close case.
        /// </summary>
        public IAsyncResult BeginExecuteFlyoutInternalCommandAsync(Guid commandId, AsyncCallback callback, object asyncState)
        {
            return this._uiTaskFactory
                .StartNew(() =>
                    {
                        var flyout = this._flyoutFactory.ActiveFlyout;

                        if (flyout == null)
                        {
                            throw new InvalidOperationException("Cannot execute command on closed flyout");
                        }

                        new FlyoutAdapters.FlyoutAutomationAdapterFactory()
                            .CreateFlyoutAutomationAdapter(flyout)
                            .ExecuteInternalCommand(commandId);
                    })
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public void EndExecuteFlyoutInternalCommandAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Failed to execute flyout internal command");
        }

        /// <summary>
        /// Hands the whole state dictionary to the adapter of whichever flyout is active when the
        /// UI task runs. If none is open, the task faults with InvalidOperationException.
        /// </summary>
        public IAsyncResult BeginSetFlyoutStateAsync(Dictionary<string, object> state, AsyncCallback callback, object asyncState)
        {
            return this._uiTaskFactory
                .StartNew(() =>
                {
                    var flyout = this._flyoutFactory.ActiveFlyout;

                    if (flyout == null)
                    {
                        throw new InvalidOperationException("Cannot set content in closed flyout");
                    }

                    new FlyoutAdapters.FlyoutAutomationAdapterFactory()
                        .CreateFlyoutAutomationAdapter(flyout)
                        .SetState(state);
                })
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public void EndSetFlyoutStateAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Failed to set flyout state");
        }

        /// <summary>
        /// Fire-and-forget. The controller is resolved on the calling thread; the command is read
        /// and executed on the UI factory. A missing controller or a null NewApplicationsCommand
        /// only produces a warning. The task is handed to LogAndIgnoreExceptions with the window id
        /// as a format argument, and nothing is returned to the caller.
        /// </summary>
        public void OpenRibbon(UiKey windowId)
        {
            IRibbonController ribbonController;
            if (this._uiRepository.TryResolveController(windowId, out ribbonController))
            {
                TaskHelper.LogAndIgnoreExceptions(
                    this._uiTaskFactory.StartNew(
                        () =>
                        {
                            // The command is read inside the UI task, so a null check here
                            // reflects the controller's state at execution time.
                            var ribbonCommand = ribbonController.NewApplicationsCommand;
                            if (ribbonCommand == null)
                            {
                                Logger.WarnFormat("Ribbon cannot be shown for window: {0}", windowId);
                                return;
                            }

                            Logger.Info("Executing ribbon command");
                            ribbonCommand.Execute(null);
                            Logger.Info("Ribbon command executed");
                        }),
                    Logger,
                    "Unable to execute ribbon for window: {0}", windowId);
            }
            else
            {
                Logger.WarnFormat("Ribbon controller is not found for windowId: {0}", windowId);
            }
        }

        /// <summary>
        /// Mirrors OpenRibbon, but resolves an IAddTabCommandComponentController by tab strip id
        /// and executes its AddTabCommand.
        /// </summary>
        public void OpenRibbonFromTabStrip(UiKey tabStripId)
        {
            IAddTabCommandComponentController ribbonController;
            if (this._uiRepository.TryResolveController(tabStripId, out ribbonController))
            {
                TaskHelper.LogAndIgnoreExceptions(
                    this._uiTaskFactory.StartNew(
                        () =>
                        {
                            var ribbonCommand = ribbonController.AddTabCommand;
                            if (ribbonCommand == null)
                            {
                                Logger.WarnFormat("Ribbon cannot be shown for tab strip: {0}", tabStripId);
                                return;
                            }

                            Logger.Info("Executing ribbon command");
                            ribbonCommand.Execute(null);
                            Logger.Info("Ribbon command executed");
                        }),
                    Logger,
                    "Unable to execute ribbon for tab strip: {0}", tabStripId);
            }
            else
            {
                Logger.WarnFormat("Ribbon controller is not found for tab strip: {0}", tabStripId);
            }
        }

        /// <summary>
        /// Returns true when the window is already active. Otherwise it asks the workspace service
        /// to activate the window and polls until WorkspaceMenuState reports it as active. It runs
        /// on a TaskFactory built over the background scheduler.
        /// </summary>
        private Task<bool> TryPropagateMenu(
            UiKey windowId,
            ILayoutMenuItemsController layoutMenuItemsController)
        {
            return new TaskFactory(this._backgroundTaskScheduler)
                .StartNew(() =>
                    {
                        if (layoutMenuItemsController.WorkspaceMenuState.ActiveWindowId == windowId)
                        {
                            return true;
                        }

                        // The activation request is not awaited; the only signal that it took
                        // effect is ActiveWindowId changing, which the loop below watches.
                        this._workspaceService.ActivateWindow(windowId);

                        // wait for up to 3 sec
                        var retriesAllowed = 30;
                        // The post-decrement compares before decrementing: 30, 29 down to 1 each
                        // pass, giving 30 checks 100 ms apart, about 3000 ms in all. The result is
                        // false if the id never matches in that time.
                        while (retriesAllowed-- > 0)
                        {
                            System.Threading.Thread.Sleep(100);
                            if (layoutMenuItemsController.WorkspaceMenuState.ActiveWindowId == windowId)
                            {
                                return true;
                            }
                        }

                        return false;
                    });
        }

        /// <summary>
        /// Maps one menu view model to its DTO. Command items come first, then regions, then
        /// separators. Unrecognised types are logged and return null, and every caller filters
        /// those nulls out.
        /// </summary>
        private MenuItem ConvertToDto(IMagnetoMenuItemViewModel model)
        {
            var command = model as IMagnetoMenuCommandViewModel;
            if (command != null)
            {
                // Only a command whose Tag is an IWindowMenuEntryDto becomes a window command. If
                // the model is not also an IMagnetoMenuWindowViewModel, the DTO carries no extra
                // actions and isActive stays false.
                if (command.Tag != null && command.Tag is IWindowMenuEntryDto)
                {
                    var itemAsWindow = model as IMagnetoMenuWindowViewModel;
                    var itemWindowActions = new MenuItemAdditionalAction[] { };
                    var isActive = false;
                    if (itemAsWindow != null)
                    {
                        // Uses the action overload, which returns null for a null actions
                        // sequence. In that case the DTO gets null instead of the empty array set
                        // above.
                        itemWindowActions = ConvertToDto(itemAsWindow.MenuItemActions);
                        isActive = itemAsWindow.IsActive;
                    }

                    return new MenuItemWindowCommand(
                        command.Title,
                        command.SubTitle,
                        command.IsVisible,
                        command.Key,
                        ConvertToDto(command.Tag as IWindowMenuEntryDto),
                        isActive,
                        command.Shortcut,
                        itemWindowActions);
                }

                return new MenuItemCommand(command.Title, command.IsVisible, command.Key, command.Shortcut);
            }

            var region = model as IMagnetoMenuRegionViewModel;
            if (region != null)
            {
                // Converts the region's children recursively and drops unsupported items. Nested
                // regions therefore become nested DTOs in the same order.
                return new MenuItemRegion(
                    region.Title,
                    region.IsVisible,
                    region.Items.Select(this.ConvertToDto).Where(item => item != null).ToArray(),
                    region.Counter);
            }

            var seperator = model as IMagnetoMenuSeparatorViewModel;
            if (seperator != null)
            {
                return new MenuItemSeparator(seperator.Title, seperator.IsVisible);
            }

            Logger.WarnFormat("Unsupported menu item type: {0}", model.GetType());
            return null;
        }

        /// <summary>
        /// Keeps only each action's ActionKey and Tooltip. The actions' commands stay in the host,
        /// where FindMagnetoMenuCommandViewModel looks them up by ActionKey.
        /// </summary>
        private MenuItemAdditionalAction[] ConvertToDto(IEnumerable<IMagnetoMenuItemAction> magnetoMenuItemActions)
        {
            if (magnetoMenuItemActions == null)
            {
                return null;
            }

            return magnetoMenuItemActions.Select(action => new MenuItemAdditionalAction(action.ActionKey, action.Tooltip)).ToArray();
        }

        /// <summary>
        /// Copies each field of the window entry into a new WindowMenuEntryDto.
        /// </summary>
        private WindowMenuEntryDto ConvertToDto(IWindowMenuEntryDto windowMenuEntryDto)
        {
            return new WindowMenuEntryDto
            {
                WindowId = windowMenuEntryDto.WindowId,
                HasUnsavedChanges = windowMenuEntryDto.HasUnsavedChanges,
                OpenedOnEpochTimestamp = windowMenuEntryDto.OpenedOnEpochTimestamp,
                Title = windowMenuEntryDto.Title,
                IsPinned = windowMenuEntryDto.IsPinned,
                State = windowMenuEntryDto.State,
                UnloadedOnEpochTimestamp = windowMenuEntryDto.UnloadedOnEpochTimestamp
            };
        }

        /// <summary>
        /// Maps the five request values to the corresponding AnchorablePaneDock drop targets. Any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        private Xceed.Wpf.AvalonDock.Controls.DropTargetType ConvertDropTarget(RequestDropTargetType requestTarget)
        {
            switch (requestTarget)
            {
                case RequestDropTargetType.Inside:
                    return DropTargetType.AnchorablePaneDockInside;
                case RequestDropTargetType.Left:
                    return DropTargetType.AnchorablePaneDockLeft;
                case RequestDropTargetType.Right:
                    return DropTargetType.AnchorablePaneDockRight;
                case RequestDropTargetType.Top:
                    return DropTargetType.AnchorablePaneDockTop;
                case RequestDropTargetType.Bottom:
                    return DropTargetType.AnchorablePaneDockBottom;
                default:
                    throw new ArgumentOutOfRangeException(nameof(requestTarget), requestTarget, null);
            }
        }

        /// <summary>
        /// Resolves the window controller and checks that the tab belongs to that window. Both
        /// checks run on the calling thread before any task is created. Only the title change
        /// itself runs on the UI factory.
        /// </summary>
        public IAsyncResult BeginUpdateWindowTabTitleAsync(UiKey windowId, UiKey tabId, string title, AsyncCallback callback, object asyncState)
        {
            ITitleOverrideController titleComponentPart;
            IMagnetoWindowComponentController windowComponentController;
            Guard.IsTrue(this._uiRepository.TryResolveController(windowId, out windowComponentController), "Cannot find windowComponentController, for " + windowId);
            Guard.IsTrue(windowComponentController.HasTab(tabId), "Cannot find tab in window.");
            this._uiRepository.TryResolveController(tabId, out titleComponentPart);

            return this._uiTaskFactory
                .StartNew(() =>
                {
                    titleComponentPart.SetTitleOverride(title);
                })
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        /// <summary>
        /// Fire-and-forget. The window controller is checked on the calling thread, and
        /// OpenWhatsNewWindowAutomation runs on the UI factory with exceptions handed to
        /// LogAndIgnoreExceptions.
        /// </summary>
        public void OpenWhatsNewWindow(UiKey windowId)
        {
            IMagnetoWindowComponentController windowComponentController;
            Guard.IsTrue(this._uiRepository.TryResolveController(windowId, out windowComponentController), "Cannot find windowComponentController, for " + windowId);

            TaskHelper.LogAndIgnoreExceptions(
                this._uiTaskFactory.StartNew(
                    () => { windowComponentController.OpenWhatsNewWindowAutomation(); }),
                Logger,
                "Unable to execute ribbon for window: {0}", windowId);
        }

        public void EndUpdateWindowTabTitleAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Failed to update window tab title");
        }

        /// <summary>
        /// ConvertDropTarget runs on the calling thread before the docking API is called. An
        /// unmapped Target therefore throws from this Begin call and never produces a task.
        /// </summary>
        public IAsyncResult BeginDropAsync(DropRequestDto request, AsyncCallback callback, object asyncState)
        {
            return this._dockingApi.Drop(
                request.RecipientAreaId,
                request.SourceWindowId,
                this.ConvertDropTarget(request.Target))
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public void EndDropAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Error during dropping one window to another");
        }

        /// <summary>
        /// Adapts the docking API's DropOut task for the given tab to the Begin/End pattern.
        /// </summary>
        public IAsyncResult BeginDropOutAsync(UiKey tabId, AsyncCallback callback, object asyncState)
        {
            return this._dockingApi.DropOut(tabId)
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public void EndDropOutAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Error during dropping the tab out");
        }

        /// <summary>
        /// Runs synchronously on the WCF thread rather than through the UI factory. It returns one
        /// DTO per id in TabIds, in the same order, each with the title from that tab's
        /// ITitleComponentPart.
        /// </summary>
        public WindowTabDto[] GetWindowTabs(UiKey windowId)
        {
            IMagnetoWindowComponentController windowComponentController;
            Guard.IsTrue(this._uiRepository.TryResolveController(windowId, out windowComponentController), "Cannot find windowComponentController, for " + windowId);

            var tabIds = windowComponentController.TabIds;

            var tabDtos = new List<WindowTabDto>();

            foreach (var tabId in tabIds)
            {
                ITitleComponentPart titleComponentPart;
                this._uiRepository.TryResolveController(tabId, out titleComponentPart);

                tabDtos.Add(new WindowTabDto(tabId, titleComponentPart.Title));
            }

            return tabDtos.ToArray();
        }

        /// <summary>
        /// Requires an ILayoutMenuItemsController for the window. It first waits for the window to
        /// become active. If activation times out, the task's result is null; otherwise it is the
        /// visibility flag plus the converted top-level items, with unsupported entries dropped.
        /// </summary>
        public IAsyncResult BeginGetLayoutMenuItemsAsync(UiKey windowId, AsyncCallback callback, object asyncState)
        {
            ILayoutMenuItemsController layoutMenuItemsController;

            Guard.IsTrue(this._uiRepository.TryResolveController(windowId, out layoutMenuItemsController), "Cannot find ILayoutMenuItemsController");

            // This continuation runs on the UI scheduler because it reads the menu view models.
            return this.TryPropagateMenu(windowId, layoutMenuItemsController)
                .ContinueWith(
                task =>
                    {
                        // The continuation runs whatever state TryPropagateMenu ends in. If that
                        // task faulted, reading Result throws an AggregateException, which faults
                        // this continuation as well.
                        if (!task.Result)
                        {
                            return null;
                        }

                        return new LayoutMenuItems
                        {
                            IsVisible = layoutMenuItemsController.LayoutMenuVisible,
                            Items = layoutMenuItemsController.LayoutMenuItems
                                .Select(this.ConvertToDto)
                                .Where(item => item != null)
                                .ToArray()
                        };
                    },
                    this._uiTaskFactory.Scheduler)
                    .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public LayoutMenuItems EndGetLayoutMenuItemsAsync(IAsyncResult completedTask)
        {
            return TaskHelper.EndAsyncResultTask<LayoutMenuItems>(
                completedTask,
                Logger,
                "Failed to get layout menu command");
        }

        /// <summary>
        /// Pairs a command with the parameter it must be called with, as located by
        /// FindMagnetoMenuCommandViewModel. The properties can only be set in the constructor.
        /// </summary>
        private class MenuCommand
        {
            public MenuCommand(System.Windows.Input.ICommand command, object commandParameter)
            {
                this.Command = command;
                this.CommandParameter = commandParameter;
            }

            public System.Windows.Input.ICommand Command { get; private set; }

            public object CommandParameter { get; private set; }
        }

        /// <summary>
        /// Returns false when the window does not become active within the polling time, when no
        /// command matches commandId, or when CanExecute rejects the parameter. It returns true
        /// only after Execute has run on the UI scheduler.
        /// </summary>
        public IAsyncResult BeginExecuteLayoutMenuItemAsync(
            UiKey windowId,
            UiKey commandId,
            AsyncCallback callback,
            object asyncState)
        {
            ILayoutMenuItemsController layoutMenuItemsController;
            Guard.IsTrue(this._uiRepository.TryResolveController(windowId, out layoutMenuItemsController), "Cannot find ILayoutMenuItemsController");

            return this.TryPropagateMenu(windowId, layoutMenuItemsController)
                .ContinueWith(
                    task =>
                    {
                        if (!task.Result)
                        {
                            return false;
                        }

                        var menuCommand = this.FindMagnetoMenuCommandViewModel(
                            layoutMenuItemsController.LayoutMenuItems,
                            commandId);

                        if (menuCommand == null)
                        {
                            return false;
                        }

                        var command = menuCommand.Command;

                        // CanExecute and Execute get the same parameter the menu item would use
                        // when clicked.
                        if (!command.CanExecute(menuCommand.CommandParameter))
                        {
                            return false;
                        }

                        command.Execute(menuCommand.CommandParameter);

                        return true;
                    },
                    this._uiTaskFactory.Scheduler)
                    .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        /// <summary>
        /// Resolves the title controller on the calling thread and applies the override on the UI
        /// factory.
        /// </summary>
        public IAsyncResult BeginUpdateWindowTitleAsync(UiKey windowId, string newTitle, AsyncCallback callback, object asyncState)
        {
            ITitleOverrideController titleController;
            Guard.IsTrue(this._uiRepository.TryResolveController(windowId, out titleController), "Cannot find titleController, for " + windowId);

            return this._uiTaskFactory
                .StartNew(() =>
                    {
                        titleController.SetTitleOverride(newTitle);
                    })
                .ToApm(callback, asyncState, this._backgroundTaskScheduler);
        }

        public void EndUpdateWindowTitleAsync(IAsyncResult completedTask)
        {
            TaskHelper.EndAsyncResultTask(completedTask, Logger, "Failed to update window title");
        }

        /// <summary>
        /// Pairs with BeginExecuteLayoutMenuItemAsync, yielding its true or false outcome.
        /// </summary>
        public bool EndExecuteLayoutMenuItemAsync(IAsyncResult completedTask)
        {
            return TaskHelper.EndAsyncResultTask<bool>(
                completedTask,
                Logger,
                "Failed to Execute layout menu item command");
        }

        /// <summary>
        /// Depth-first search in menu order that returns the first match. A window item matches on
        /// its own key, or else on exactly one of its actions' ActionKey. SingleOrDefault throws if
        /// two actions share the key.
        /// </summary>
        private MenuCommand FindMagnetoMenuCommandViewModel(
            IEnumerable<IMagnetoMenuItemViewModel> menuItemsVm,
            UiKey commandKey)
        {
            foreach (var menuItem in menuItemsVm)
            {
                var item = menuItem as IMagnetoMenuWindowViewModel;
                if (item != null)
                {
                    // Example: if commandKey equals an action's ActionKey rather than the window
                    // item's Key, the action's command is returned, paired with the window item's
                    // CommandParameter.
                    var command = item.Key == commandKey
                        ? item.Command
                        : item.MenuItemActions
                            .Where(action => action.ActionKey == commandKey)
                            .Select(a => a.Command)
                            .SingleOrDefault();

                    // A window item whose key matched but whose command is null is skipped, and
                    // the search carries on with the following items.
                    if (command == null)
                    {
                        continue;
                    }

                    return new MenuCommand(command, item.CommandParameter);
                }

                // Window items never reach this check, because the branch above always returns or
                // continues.
                var commandVm = menuItem as IMagnetoMenuCommandViewModel;
                if (commandVm != null)
                {
                    if (commandVm.Key != commandKey)
                    {
                        continue;
                    }

                    return new MenuCommand(commandVm.Command, commandVm.CommandParameter);
                }

                var region = menuItem as IMagnetoMenuRegionViewModel;
                if (region != null)
                {
                    // A null from a nested region means nothing in that subtree matched, so the
                    // search moves on to the region's siblings.
                    var menuCommand = this.FindMagnetoMenuCommandViewModel(region.Items, commandKey);
                    if (menuCommand != null)
                    {
                        return menuCommand;
                    }
                }
            }

            return null;
        }

    }
}
