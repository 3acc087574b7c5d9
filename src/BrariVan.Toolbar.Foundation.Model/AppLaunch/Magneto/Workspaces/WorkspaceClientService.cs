/*
 * Receives calls from the Magneto window host over WCF and turns each one into work for the
 * toolbar's layout, workspace, ribbon, What's New, sharing and shutdown services. Most one-way
 * handlers do the same things in order: open a correlation-ID log context, log the command,
 * enqueue an analytics event through the autopush client, and then schedule the real work on the
 * thread pool so the service call returns at once. Drag-and-drop docking goes through a versioned
 * action queue instead. Title, activation, pin and settings calls run directly on the calling
 * thread. Request/response operations come in Begin/End pairs: Begin starts a task and wraps it as
 * an IAsyncResult with ToApm, and End reads the typed result back out. Discarding the running
 * layout is shared by three handlers through one private helper.
 */
using System;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.WhatsNew;
using BrariVan.Toolbar.Foundation.Model.LayoutService.History;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.Foundation.UserSettings;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// A single instance handles every call, calls may run at the same time on different threads,
    /// and they are not marshalled onto a synchronization context. Every member and every injected
    /// dependency this class touches must therefore tolerate concurrent use. Exception details are
    /// included in the faults sent back to the caller.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false,
        IncludeExceptionDetailInFaults = true)]
    internal class WorkspaceClientService : IWorkspaceClientService
    {
        /// <summary>
        /// Shared by all calls. It is also passed to TaskHelper.IgnoreAwait together with each
        /// handler's failure message.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<WorkspaceClientService>();

        private readonly IWorkspaceManager _workspaceManager;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly ILayoutRepository _layoutRepository;
        private readonly IAppLaunchRibbonServiceAdapter _appLaunchRibbonServiceAdapter;
        private readonly IShutdownService _shutdownService;
        /// <summary>
        /// Used only by OperationFinished, to mark a long-running operation as done.
        /// </summary>
        private readonly ILongLivingOperationsPool _livingOperationsPool;
        /// <summary>
        /// Layout sharing service. It backs both BeginShareLayoutAsync and
        /// BeginShareSavedLayoutAsync.
        /// </summary>
        private readonly ILayoutSharingService _snapshotServiceProvider;
        /// <summary>
        /// Receives the drop-in and drop-out docking actions together with the version number the
        /// client sent, instead of those actions being scheduled directly on the thread pool.
        /// </summary>
        private readonly IWindowLayoutActionQueueDispatcher _dockingDispatcher;
        /// <summary>
        /// Holds both the remembered layout choice and the don't-ask exit choice.
        /// GetRememberedDontAskExitChoice reads it back synchronously.
        /// </summary>
        private readonly IRememberedLayoutSettingProvider _rememberedLayoutSettingProvider;
        /// <summary>
        /// Most handlers enqueue their analytics event here before scheduling the work, so the
        /// event is queued even when the later work fails.
        /// </summary>
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        /// <summary>
        /// Used only by TabActiveChanged, to try to give a newly activated tab top launch priority.
        /// </summary>
        private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;
        private readonly IWhatsNewController _whatsNewController;
        private readonly ILayoutController _layoutController;
        private readonly ILayoutHistoryService _layoutHistoryService;

        /// <summary>
        /// Only stores the injected services. Nothing is called here, so constructing the service
        /// has no side effects on layouts or windows.
        /// </summary>
        public WorkspaceClientService(
            IWorkspaceManager workspaceManager,
            IWindowsLayoutController windowsLayoutController,
            ILayoutRepository layoutRepository,
            IAppLaunchRibbonServiceAdapter appLaunchRibbonServiceAdapter,
            IShutdownService shutdownService,
            ILongLivingOperationsPool livingOperationsPool,
            ILayoutSharingService snapshotServiceProvider,
            IWindowLayoutActionQueueDispatcher dockingDispatcher,
            IRememberedLayoutSettingProvider rememberedLayoutSettingProvider,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IOrderedAppLaunchManager orderedAppLaunchManager,
            IWhatsNewController whatsNewController,
            ILayoutController layoutController,
            ILayoutHistoryService layoutHistoryService)
        {
            _workspaceManager = workspaceManager;
            _windowsLayoutController = windowsLayoutController;
            _layoutRepository = layoutRepository;
            _appLaunchRibbonServiceAdapter = appLaunchRibbonServiceAdapter;
            _shutdownService = shutdownService;

            _livingOperationsPool = livingOperationsPool;
            _snapshotServiceProvider = snapshotServiceProvider;
            _dockingDispatcher = dockingDispatcher;
            _rememberedLayoutSettingProvider = rememberedLayoutSettingProvider;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _orderedAppLaunchManager = orderedAppLaunchManager;
            _whatsNewController = whatsNewController;
            _layoutController = layoutController;
            _layoutHistoryService = layoutHistoryService;
        }

        /// <summary>
        /// Called when the host reports windows whose areas are ready. It publishes one Open event
        /// per window and passes the array to the workspace manager in the background.
        /// </summary>
        public void WindowsReady(WindowReadyDto[] windows)
        {
            // With using var, the context covers only the synchronous part of the method. It is
            // disposed when the method returns, which can be before the scheduled work below has
            // run.
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowsReady)}");
            // The log line flattens every window's ready area keys into one comma-separated list.
            // For example, windows with areas [A] and [B, C] log "areaKeys=A, B, C". The same text
            // is reused as the failure message below.
            string message = $"{nameof(WindowsReady)}(areaKeys={string.Join(", ", windows.SelectMany(w => w.ReadyAreasKeys))})";
            Log.Info(message);
            // One Open event per window. The area key is attached only when the window reported
            // exactly one ready area; with zero or several it is null. For example, [A] gives A
            // and [A, B] gives null. Select is lazy, so the events are built when
            // EnqueueEventsPublish enumerates them.
            _autopushAnalyticServiceClient.EnqueueEventsPublish(windows.Select(window =>
                MagnetoWindowActionEvent.Create(
                    window.WindowKey.ToString(),
                    WindowActionType.Open,
                    window.ReadyAreasKeys.Length == 1 ? window.ReadyAreasKeys.First().ToString() : null)));

            // The workspace manager is told off the service thread. This method returns before
            // that runs and never sees the outcome.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                _workspaceManager.OnWindowsReady(windows);
            }), Log, $"Failed to handle {message}");
        }

        /// <summary>
        /// Called when the host has opened a new tab area in a window. The area is recorded in the
        /// layout controller, and the workspace manager is then told the tab is prepared.
        /// </summary>
        public void NewTabPrepared(OpenNewAreaResponse openNewAreaResponse)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(NewTabPrepared)}");
            // AreaId and WindowLayout are read here, before any work is scheduled. A response
            // without a WindowLayout therefore throws on the service thread rather than inside the
            // background task.
            string message = $"{nameof(NewTabPrepared)}(newTabAreaId={openNewAreaResponse.AreaId}; windowId={openNewAreaResponse.WindowLayout.WindowId}; windowTitle={openNewAreaResponse.WindowLayout.Title})";
            Log.Info(message);
            _autopushAnalyticServiceClient.EnqueueEventPublish(MagnetoWindowActionEvent.Create(
                openNewAreaResponse.WindowLayout.WindowId.ToString(),
                WindowActionType.TabOpened,
                openNewAreaResponse.AreaId.ToString()));
            // The area is added to the window layout first and the manager is notified second, so
            // the manager runs after the layout already holds the new area. Both steps share one
            // background task, so if AddAreaToWindow throws, OnNewTabPrepared is skipped.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                _windowsLayoutController.AddAreaToWindow(openNewAreaResponse.WindowLayout.WindowId, openNewAreaResponse.WindowLayout, openNewAreaResponse.AreaId, string.Empty);
                _workspaceManager.OnNewTabPrepared(openNewAreaResponse.AreaId, true);
            }), Log, $"Failed to handle {message}");
        }

        /// <summary>
        /// Forwards the window and button rectangles unchanged to the ribbon adapter in the
        /// background. No analytics event is raised for showing the ribbon.
        /// </summary>
        public void ShowRibbonWindow(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(ShowRibbonWindow)}");
            Log.Info("Received " + nameof(ShowRibbonWindow) + " command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                _appLaunchRibbonServiceAdapter.ShowRibbonWindowAsync(windowRectanglePosition, buttonRectanglePosition);
            }), Log, $"Failed to send {nameof(ShowRibbonWindow)} request");
        }

        /// <summary>
        /// Same as ShowRibbonWindow, but also passes the active tab's key so the ribbon is opened
        /// for that tab.
        /// </summary>
        public void ShowRibbonWindowForTab(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition, UiKey activeTabId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(ShowRibbonWindowForTab)}");
            Log.Info("Received " + nameof(ShowRibbonWindowForTab) + " command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                _appLaunchRibbonServiceAdapter.ShowRibbonWindowForTabAsync(windowRectanglePosition, buttonRectanglePosition, activeTabId);
            }), Log, $"Failed to send {nameof(ShowRibbonWindowForTab)} request");
        }

        /// <summary>
        /// Publishes an Open event for the saved layout, then deletes all running windows and opens
        /// the saved desktop layout, in that order.
        /// </summary>
        public void OpenSavedDesktopLayout()
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(OpenSavedDesktopLayout)}");
            Log.Info("Received " + nameof(OpenSavedDesktopLayout) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(
                LayoutActionEvent.Create(
                    LayoutAction.Open,
                    LayoutActionSource.LayoutMenuItem,
                    LayoutSelectionType.SavedLayout));
            // Opening waits for every discard task, so the saved layout is never opened while
            // running windows are still being deleted. If a discard task fails, WhenAll throws and
            // the saved layout is not opened.
            _ = TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await Task.WhenAll(GenerateDiscardRunningLayoutTasks());
                _workspaceManager.OpenSavedDesktopLayout();
            });
        }

        /// <summary>
        /// Deletes all running windows without opening anything else. No analytics event is raised
        /// here.
        /// </summary>
        public void RunningLayoutDiscarded()
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(RunningLayoutDiscarded)}");
            Log.Info("Received " + nameof(RunningLayoutDiscarded) + " command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await Task.WhenAll(GenerateDiscardRunningLayoutTasks());
            }), Log, $"Failed to discard running layout windows");
        }

        /// <summary>
        /// Applies a save of the running layout: stores the exit choice, renames the current
        /// layout, saves the given window layouts and records which windows belong to it. It can
        /// also discard the running windows, and it archives the result afterwards.
        /// </summary>
        public void LayoutSaved(SaveLayoutRequest saveLayoutRequest)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(LayoutSaved)}");
            Log.Info("Received " + nameof(LayoutSaved) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutActionEvent.Create(
                LayoutAction.Save,
                LayoutActionSource.LayoutMenuItem,
                LayoutSelectionType.RunningLayout));
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                // The ids are taken from the request before any update starts, so the saved-layout
                // record lists exactly the windows in this request. An empty WindowLayouts gives
                // an empty id array.
                UiKey[] savedWindowIds = saveLayoutRequest.WindowLayouts.Select(wl => wl.WindowDto.WindowId).ToArray();
                // Runs synchronously inside the background task, before the updates start. It goes
                // through the public method, so it logs and opens its own correlation context.
                SetRememberedDontAskExitChoice(saveLayoutRequest.DontAskExitChoice);
                // Each of the three calls starts as the list is built. Renaming the layout, saving
                // the window layouts and updating the saved-layout record therefore run
                // concurrently, with no order among them.
                var updateTasks = new System.Collections.Generic.List<Task>
                {
                    _layoutController.ChangeCurrentLayoutName(saveLayoutRequest.NewLayoutName),
                    _windowsLayoutController.BulkUpdateAndSaveWindows(saveLayoutRequest.WindowLayouts),
                    _layoutRepository.UpdateSavedLayout(savedWindowIds)
                };

                // When requested, deleting all running windows joins the same wait. It starts
                // after the three updates have started, but it is not ordered after their
                // completion.
                if (saveLayoutRequest.DiscardRunningLayout)
                {
                    foreach (Task task in GenerateDiscardRunningLayoutTasks())
                    {
                        updateTasks.Add(task);
                    }
                }

                // If any task fails, WhenAll throws and the archive step below is skipped. The
                // failure then reaches IgnoreAwait with "Failed to update saved windows".
                await Task.WhenAll(updateTasks);

                // Archiving happens only after every update has finished, and it is not awaited,
                // so its own failure is logged separately and does not affect the save. The name
                // is ManualSave_ followed by local time from two-digit year down to milliseconds,
                // so two saves within the same millisecond get the same name.
                TaskHelper.IgnoreAwait(_layoutRepository.ArchiveCurrentStateAsync(
                    $"ManualSave_{DateTime.Now:yyMMddHHmmssfff}"),
                    Log,
                    "Error saving layout to the archive");
            }), Log, $"Failed to update saved windows");
        }

        /// <summary>
        /// Publishes a CloseAndDiscard event for the window, then has the layout controller close
        /// and discard it in the background.
        /// </summary>
        public void WindowDiscarded(UiKey windowId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowDiscarded)}");
            Log.Info("Received " + nameof(WindowDiscarded) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(MagnetoWindowActionEvent.Create(
                windowId.ToString(),
                WindowActionType.CloseAndDiscard));
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await _windowsLayoutController.CloseAndDiscardWindow(windowId);
            }), Log, $"Failed to update discarded window");
        }

        /// <summary>
        /// Unlike WindowDiscarded, the client sends the window's final layout, and the controller
        /// closes the window and saves that layout.
        /// </summary>
        public void WindowClosedAndSaved(WindowLayoutData updatedLayout)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowClosedAndSaved)}");
            Log.Info("Received " + nameof(WindowClosedAndSaved) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(MagnetoWindowActionEvent.Create(
                updatedLayout.WindowDto.WindowId.ToString(),
                WindowActionType.CloseAndSave));
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await _windowsLayoutController.CloseAndSaveWindow(updatedLayout);
            }), Log, $"Failed to update closed window layout");
        }

        /// <summary>
        /// Publishes a Delete event, then removes the single window through the layout controller
        /// in the background.
        /// </summary>
        public void WindowRemoved(UiKey windowId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowRemoved)}");
            Log.Info("Received " + nameof(WindowRemoved) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(MagnetoWindowActionEvent.Create(
                windowId.ToString(),
                WindowActionType.Delete));
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await _windowsLayoutController.RemoveWindow(windowId);
            }), Log, $"Failed to remove window");
        }

        /// <summary>
        /// Bulk version of WindowRemoved: one BulkDelete event per id, then a single RemoveWindows
        /// call for the whole array. An empty array enqueues no events, but RemoveWindows is still
        /// called.
        /// </summary>
        public void WindowsRemoved(UiKey[] windowIds)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowsRemoved)}");
            Log.Info("Received " + nameof(WindowRemoved) + " command");
            _autopushAnalyticServiceClient.EnqueueEventsPublish(windowIds.Select(wid =>
                MagnetoWindowActionEvent.Create(
                    wid.ToString(),
                    WindowActionType.BulkDelete)));
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await _windowsLayoutController.RemoveWindows(windowIds);
            }), Log, $"Failed to remove windows");
        }

        /// <summary>
        /// No analytics event is raised; the new state is passed to the layout controller in the
        /// background.
        /// </summary>
        public void WindowStateChanged(UiKey windowId, System.Windows.WindowState windowState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowStateChanged)}");
            Log.Info("Received " + nameof(WindowStateChanged) + " command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                _windowsLayoutController.WindowStateChanged(windowId, windowState);
            }), Log, $"Failed to update WindowState for window '{windowId}'");
        }

        /// <summary>
        /// Begin half of the What's New list request. The tabs are copied to an array before the
        /// call, so the controller gets a fixed snapshot of the sequence; a null sequence throws
        /// here on the service thread.
        /// </summary>
        public IAsyncResult BeginGetWhatsNewListAsync(System.Collections.Generic.IEnumerable<UiKey> tabs, AsyncCallback callback, object asyncState)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginGetWhatsNewListAsync)}");
            Log.Info("Received GetWhatsNewList command");
            // ToApm wraps the controller's task as an IAsyncResult for the Begin/End pattern,
            // passing callback and asyncState along. EndGetWhatsNewListAsync later reads the
            // result from it.
            return _whatsNewController.GetWhatsNew(tabs.ToArray()).ToApm(callback, asyncState);
        }

        /// <summary>
        /// End half: takes the IAsyncResult returned by BeginGetWhatsNewListAsync and reads the
        /// typed list from it, along with the error text given for failures.
        /// </summary>
        public System.Collections.Generic.IEnumerable<WhatsNewDto> EndGetWhatsNewListAsync(IAsyncResult completedTask)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginGetWhatsNewListAsync)}");
            Log.Info("GetWhatsNewList command finished");
            return completedTask.EndAsyncResultTask<System.Collections.Generic.IEnumerable<WhatsNewDto>>("Error while getting What's New list");
        }

        /// <summary>
        /// Begin half of loading one What's New image by id. The matching End method returns the
        /// image to the client as a string.
        /// </summary>
        public IAsyncResult BeginLoadWhatsNewImageAsync(Guid id, AsyncCallback callback, object asyncState)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginLoadWhatsNewImageAsync)}");
            Log.Info("Received LoadWhatsNewImage command");
            return _whatsNewController.LoadImage(id).ToApm(callback, asyncState);
        }

        public string EndLoadWhatsNewImageAsync(IAsyncResult completedTask)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndLoadWhatsNewImageAsync)}");
            Log.Info("LoadWhatsNewImage command finished");
            return completedTask.EndAsyncResultTask<string>("Error while getting What's New image");
        }

        /// <summary>
        /// The whole id array goes to the controller in one call. EndMarkAsReadAsync returns the
        /// controller's bool result.
        /// </summary>
        public IAsyncResult BeginMarkAsReadAsync(Guid[] whatsNewIds, AsyncCallback callback, object asyncState)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginMarkAsReadAsync)}");
            Log.Info("Received MarkAsRead command");
            return _whatsNewController.MarkAsRead(whatsNewIds).ToApm(callback, asyncState);
        }

        public bool EndMarkAsReadAsync(IAsyncResult completedTask)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndMarkAsReadAsync)}");
            Log.Info("MarkAsRead command finished");
            return completedTask.EndAsyncResultTask<bool>("Error while marking What's New items as read");
        }

        /// <summary>
        /// Opens the What's New article with the given key in the background. A failure is logged
        /// together with the key.
        /// </summary>
        public void OpenLearnMore(string articleKey)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(OpenLearnMore)}");
            Log.Info("Received " + nameof(OpenLearnMore) + " command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await _whatsNewController.OpenArticle(articleKey);
            }), Log, $"Failed to Open LearnMore for What's New article '{articleKey}'");
        }

        /// <summary>
        /// Runs synchronously and writes no log line of its own; the only work is queuing analytics
        /// events.
        /// </summary>
        public void RaiseFeatureUsageEvents(FeatureUsageEventDto[] featureUsageEventDtos)
        {
            using var correlationContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(RaiseFeatureUsageEvents)}");
            _autopushAnalyticServiceClient.EnqueueEventsPublish(featureUsageEventDtos.Select(dto =>
            {
                // Each DTO becomes a FeatureUsageEvent whose category is the text of the enum's
                // description attribute, read with the Safe helper. The other fields are copied as
                // they are. Because Select is lazy, the events are created when
                // EnqueueEventsPublish enumerates the sequence.
                var analyticEvent = FeatureUsageEvent.Create(
                    dto.Category.GetEnumDescriptionAttributeValueSafe(), dto.Action, dto.Object,
                    dto.Context, dto.Subject, dto.ReferenceId, dto.AppKey);
                return analyticEvent;
            }));
        }

        /// <summary>
        /// Publishes a TabClosed event carrying both window and tab ids, then removes the tab from
        /// the window layout.
        /// </summary>
        public void TabClosed(UiKey windowId, UiKey tabId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(TabClosed)}");
            Log.Info("Received " + nameof(TabClosed) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(MagnetoWindowActionEvent.Create(
                windowId.ToString(),
                WindowActionType.TabClosed,
                tabId.ToString()));
            // Uses ScheduleOnThreadPool rather than the WithCorrelationID variant that most
            // handlers here use.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() =>
            {
                _windowsLayoutController.RemoveTab(windowId, tabId);
            }), Log, $"Failed to handle tab removed");
        }

        /// <summary>
        /// Called when tabs are dropped into another window. Analytics goes out first; the docking
        /// step is queued with the client's version.
        /// </summary>
        public void WindowDroppedIn(long version, WindowDto[] allRunningWindows, UiKey sourceWindowKey,
            UiKey targetWindowKey, UiKey[] movedTabIds)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowDroppedIn)}");
            Log.Info("Received " + nameof(WindowDroppedIn) + " command");
            // One DropIn event per moved tab, recorded against the target window the tabs landed
            // in. An empty movedTabIds raises no events.
            _autopushAnalyticServiceClient.EnqueueEventsPublish(movedTabIds.Select(key =>
                MagnetoWindowActionEvent.Create(
                    targetWindowKey.ToString(),
                    WindowActionType.DropIn,
                    key.ToString())));
            // The docking step goes to the dispatcher queue with the client's version instead of
            // to the thread pool. The closure captures the full running-window list sent with the
            // drop.
            _dockingDispatcher.AddActionToQueue(
                version,
                () => { _windowsLayoutController.DockWindow(allRunningWindows, sourceWindowKey, targetWindowKey, movedTabIds); });
        }

        /// <summary>
        /// Mirror of WindowDroppedIn. The events are recorded against the source window the tabs
        /// left, and the queued action moves the tabs between windows instead of docking.
        /// </summary>
        public void WindowDroppedOut(long version, WindowDto[] allRunningWindows, UiKey sourceWindowKey,
            UiKey targetWindowKey, UiKey[] movedTabIds)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowDroppedOut)}");
            Log.Info("Received " + nameof(WindowDroppedOut) + " command");
            _autopushAnalyticServiceClient.EnqueueEventsPublish(movedTabIds.Select(key =>
                MagnetoWindowActionEvent.Create(
                    sourceWindowKey.ToString(),
                    WindowActionType.DropOut,
                    key.ToString())));
            _dockingDispatcher.AddActionToQueue(
                version,
                () =>
                {
                    _windowsLayoutController.MoveTabsBetweenWindows(
                        allRunningWindows,
                        sourceWindowKey,
                        targetWindowKey,
                        movedTabIds);
                });
        }

        /// <summary>
        /// The reason and method values mark the shutdown as requested from Magneto. Any
        /// confirmation step belongs to the shutdown service and runs in the background.
        /// </summary>
        public void RequestShutdown()
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(RequestShutdown)}");
            Log.Info("Received " + nameof(RequestShutdown) + " command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(() =>
            {
                _shutdownService.ShutdownWithConfirmationAsync(ShutdownReason.ShutdownRequestedFromMagneto, ShutdownMethod.MagnetoWs);
            }), Log, $"Failed to shutdown toolbar on {nameof(RequestShutdown)}");
        }

        /// <summary>
        /// Synchronous and without a log line: it only marks the given operation as finished in the
        /// long-living operations pool.
        /// </summary>
        public void OperationFinished(OperationId operationId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(OperationFinished)}");
            _livingOperationsPool.MarkOperationAsFinished(operationId);
        }

        /// <summary>
        /// Runs on the service thread with no background scheduling.
        /// </summary>
        public void RequestSetForeground(IntPtr hwnd)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(RequestSetForeground)}");
            Log.Info("Received " + nameof(RequestSetForeground) + " command");
            // SetForegroundWindow is called only when the handle is not already the foreground
            // window, so repeated requests for the same window do nothing.
            if (WindowsAPI.GetForegroundWindow() != hwnd)
            {
                Win32.WinApi.SetForegroundWindow(hwnd);
            }
        }

        /// <summary>
        /// Unlike WindowClosedAndSaved, the window stays open; only its layout is updated and
        /// saved, in the background.
        /// </summary>
        public void WindowSaved(WindowLayoutData windowLayout)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowSaved)}");
            Log.Info("Received " + nameof(WindowSaved) + " command");
            _autopushAnalyticServiceClient.EnqueueEventPublish(MagnetoWindowActionEvent.Create(
                windowLayout.WindowDto.WindowId.ToString(),
                WindowActionType.Save));
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPoolWithCorrelationID(async () =>
            {
                await _windowsLayoutController.UpdateAndSaveWindow(windowLayout);
            }), Log, $"Failed to update saved windows");
        }

        /// <summary>
        /// Begin half of sharing the given running windows. The sharing service builds the response
        /// that EndShareLayoutAsync returns.
        /// </summary>
        public IAsyncResult BeginShareLayoutAsync(WindowLayoutData[] windows, AsyncCallback callback, object asyncState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginShareLayoutAsync)}");
            Log.Info("Received ShareLayout command");

            return _snapshotServiceProvider.CreateSharedLayoutResponse(windows).ToApm(callback, asyncState);
        }

        /// <summary>
        /// The Share event, with selection type Unknown, is enqueued before the result is read, so
        /// it is published whether or not the sharing task succeeded.
        /// </summary>
        public ShareLayoutResponse EndShareLayoutAsync(IAsyncResult completedTask)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndShareLayoutAsync)}");
            Log.Info("ShareLayout command finished");
            _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutActionEvent.Create(
                LayoutAction.Share,
                LayoutActionSource.LayoutMenuItem,
                LayoutSelectionType.Unknown));
            return completedTask.EndAsyncResultTask<ShareLayoutResponse>("Error while sharing layout");
        }

        /// <summary>
        /// Begin half of sharing a saved layout. The window layouts are passed together with the
        /// saved layout's id.
        /// </summary>
        public IAsyncResult BeginShareSavedLayoutAsync(WindowLayoutData[] windows, UiKey layoutId, AsyncCallback callback, object asyncState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginShareSavedLayoutAsync)}");
            Log.Info("Received ShareSavedLayout command");

            return _snapshotServiceProvider.CreateShareSavedLayoutResponse(windows, layoutId).ToApm(callback, asyncState);
        }

        /// <summary>
        /// No analytics event is raised for sharing a saved layout, unlike EndShareLayoutAsync.
        /// </summary>
        public ShareLayoutResponse EndShareSavedLayoutAsync(IAsyncResult completedTask)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndShareSavedLayoutAsync)}");
            Log.Info("ShareSavedLayout command finished");

            return completedTask.EndAsyncResultTask<ShareLayoutResponse>("Error while sharing layout");
        }

        /// <summary>
        /// Begin half: asks the workspace manager for the window with this id in a form ready to
        /// run. EndGetWindowToRunAsync returns it as a WindowDto.
        /// </summary>
        public IAsyncResult BeginGetWindowToRunAsync(UiKey windowId, AsyncCallback callback, object asyncState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginGetWindowToRunAsync)}");
            Log.Info("Received " + nameof(BeginGetWindowToRunAsync) + " command");

            return _workspaceManager.GetWindowToRun(windowId).ToApm(callback, asyncState);
        }

        public WindowDto EndGetWindowToRunAsync(IAsyncResult completedTask)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndGetWindowToRunAsync)}");
            Log.Info(nameof(EndGetWindowToRunAsync) + " command finished");

            return completedTask.EndAsyncResultTask<WindowDto>("Error while preparing window to run");
        }

        /// <summary>
        /// AreSavedWindowsLayoutsChanged returns its answer synchronously, so the comparison runs
        /// inside this Begin call on the service thread. FromValue turns the bool into a task so it
        /// fits the same ToApm wrapping.
        /// </summary>
        public IAsyncResult BeginCheckWindowsLayoutsIsChangedAsync(WindowLayoutData[] windowsToCheck, AsyncCallback callback, object asyncState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginCheckWindowsLayoutsIsChangedAsync)}");
            Log.Info("Received CheckWindowsLayoutsIsChanged command");
            return _windowsLayoutController.AreSavedWindowsLayoutsChanged(windowsToCheck).FromValue().ToApm(
                callback, asyncState);
        }

        public bool EndCheckWindowsLayoutsIsChangedAsync(IAsyncResult completedTask)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndCheckWindowsLayoutsIsChangedAsync)}");
            Log.Info("CheckWindowsLayoutsIsChanged command finished");
            return completedTask.EndAsyncResultTask<bool>(
                "Error while checking for windows layouts changes");
        }

        /// <summary>
        /// This method and the three activation and title handlers below run synchronously on the
        /// service thread and raise no analytics events.
        /// </summary>
        public void WindowTitleChanged(UiKey windowId, string newTitle)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowTitleChanged)}");
            Log.Info($"{nameof(WindowTitleChanged)}: [windowId: {windowId}; newTitle: {newTitle}]");
            _windowsLayoutController.WindowTitleChanged(windowId, newTitle);
        }

        public void TabTitleChanged(UiKey windowId, UiKey tabId, string newTitle)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(TabTitleChanged)}");
            Log.Info($"{nameof(TabTitleChanged)}: [windowId: {windowId}; tabId: {tabId}; newTitle: {newTitle}]");
            _windowsLayoutController.TabTitleChanged(windowId, tabId, newTitle);
        }

        public void WindowActivateChanged(UiKey windowId, bool isActive)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(WindowActivateChanged)}");
            Log.Info($"{nameof(WindowActivateChanged)}: [windowId: {windowId}; isActive: {isActive}]");
            _windowsLayoutController.WindowActiveChanged(windowId, isActive);
        }

        /// <summary>
        /// Records the tab's active state and, when that made the tab active, tries to raise its
        /// launch priority.
        /// </summary>
        public void TabActiveChanged(UiKey windowId, UiKey tabId, bool isActive)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(TabActiveChanged)}");
            Log.Info($"{nameof(TabActiveChanged)}: [windowId: {windowId}; tabId: {tabId}; isActive: {isActive}]");
            // The controller reports whether this call made the tab active. Only a true result
            // leads to the priority request below.
            bool isTabBecomeActive = _windowsLayoutController.TabActiveChanged(windowId, tabId, isActive);
            if (isTabBecomeActive)
            {
                // The priority request uses the tab id as text and is not awaited, so the service
                // call does not wait for launch ordering.
                TaskHelper.IgnoreAwait(_orderedAppLaunchManager.TrySetTopPriority(tabId.ToString()));
            }
        }

        /// <summary>
        /// Logs only the window count; a null array throws at Length before the controller is
        /// called.
        /// </summary>
        public void RunningLayoutChanged(WindowDto[] runningWindows)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(RunningLayoutChanged)}");
            Log.Info($"{nameof(RunningLayoutChanged)}: running windows count: {runningWindows.Length}");
            _windowsLayoutController.RunningLayoutChanged(runningWindows);
        }

        public void SetRememberedLayoutChoice(LayoutChoice layoutChoice)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(SetRememberedLayoutChoice)}");
            Log.Info($"{nameof(SetRememberedLayoutChoice)}: new layout choice: {layoutChoice}");
            // Any choice other than the three named ones is reported to analytics as Unknown, but
            // the setting itself is saved as the client sent it.
            LayoutSelectionType layoutSelectionType = layoutChoice switch
            {
                LayoutChoice.Saved => LayoutSelectionType.SavedLayout,
                LayoutChoice.Recent => LayoutSelectionType.RunningLayout,
                LayoutChoice.None => LayoutSelectionType.None,
                _ => LayoutSelectionType.Unknown
            };
            // The SetDefault event is enqueued before the setting is stored, so it goes out even
            // if storing fails.
            _autopushAnalyticServiceClient.EnqueueEventPublish(LayoutActionEvent.Create(
                LayoutAction.SetDefault,
                LayoutActionSource.LayoutMenuItem,
                layoutSelectionType));
            _rememberedLayoutSettingProvider.SetLayoutChoice(layoutChoice);
        }

        /// <summary>
        /// Also called from LayoutSaved's background task with the request's DontAskExitChoice, so
        /// every save overwrites the remembered exit choice.
        /// </summary>
        public void SetRememberedDontAskExitChoice(DontAskExitChoice dontAskChoice)
        {
            using var correlationIdContext =
                LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(SetRememberedDontAskExitChoice)}");
            Log.Info($"{nameof(SetRememberedDontAskExitChoice)}: new layout choice: {dontAskChoice}");
            _rememberedLayoutSettingProvider.SetDontAskExitChoice(dontAskChoice);
        }

        public DontAskExitChoice GetRememberedDontAskExitChoice()
        {
            using var correlationIdContext =
                LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(GetRememberedDontAskExitChoice)}");
            Log.Info($"{nameof(GetRememberedDontAskExitChoice)}");
            // The provider returns a task. Result blocks this service thread until the stored
            // choice is read, and a failure reaches the caller wrapped in an AggregateException.
            return _rememberedLayoutSettingProvider.GetDontAskExitChoice().Result;
        }

        /// <summary>
        /// Pinning and unpinning go straight to the workspace manager on the service thread,
        /// without analytics.
        /// </summary>
        public void PinWindow(UiKey windowId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(PinWindow)}");
            Log.Info($"{nameof(PinWindow)} '{windowId}'");
            _workspaceManager.PinWindow(windowId);
        }

        public void UnpinWindow(UiKey windowId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(UnpinWindow)}");
            Log.Info($"{nameof(UnpinWindow)} '{windowId}'");
            _workspaceManager.UnpinWindow(windowId);
        }

        /// <summary>
        /// Unlike the check above, the controller already returns a task here, so no FromValue
        /// wrapping is needed.
        /// </summary>
        public IAsyncResult BeginIsNeedToSaveRunningLayoutAsync(WindowLayoutData[] windowsToCheck, AsyncCallback callback, object asyncState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginIsNeedToSaveRunningLayoutAsync)}");
            Log.Info("Received IsNeedToSaveRunningLayout command");
            return _windowsLayoutController.IsRunningLayoutNeedToBeSaved(windowsToCheck).ToApm(
                callback, asyncState);
        }

        public bool EndIsNeedToSaveRunningLayoutAsync(IAsyncResult completedTask)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndIsNeedToSaveRunningLayoutAsync)}");
            Log.Info("IsNeedToSaveRunningLayout command finished");
            return completedTask.EndAsyncResultTask<bool>(
                "Error while checking IsNeedToSaveRunningLayout");
        }

        /// <summary>
        /// This handler and the four layout commands after it use ScheduleOnThreadPool, not the
        /// WithCorrelationID variant, and raise no analytics events.
        /// </summary>
        public void LoadLayoutRequested(UiKey id)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(LoadLayoutRequested)}");
            Log.Info($"Received {nameof(LoadLayoutRequested)} command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await _workspaceManager.LoadLayout(id);
            }), Log, $"Failed to load layout");
        }

        /// <summary>
        /// Creates and loads a new layout with the given name in the background, through the
        /// workspace manager.
        /// </summary>
        public void LoadNewLayoutRequested(string name)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(LoadNewLayoutRequested)}");
            Log.Info($"Received {nameof(LoadNewLayoutRequested)} command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await _workspaceManager.LoadNewLayout(name);
            }), Log, $"Failed to load new layout");
        }

        /// <summary>
        /// Renames the layout with this id through the layout controller, in the background.
        /// </summary>
        public void LayoutNameUpdated(UiKey id, string name)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(LayoutNameUpdated)}");
            Log.Info($"Received {nameof(LayoutNameUpdated)} command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await _layoutController.RenameLayout(id, name);
            }), Log, $"Failed to update layout name");
        }

        /// <summary>
        /// Shows the history of one layout through the history service. A failure is logged with
        /// the layout id.
        /// </summary>
        public void OpenLayoutHistory(UiKey layoutId)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(OpenLayoutHistory)}");
            Log.Info($"Received {nameof(OpenLayoutHistory)} command for layout '{layoutId}'");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await _layoutHistoryService.ShowLayoutHistory(layoutId);
            }), Log, $"Failed to open layout history for layout '{layoutId}'");
        }

        /// <summary>
        /// Tells the layout controller that the layout with this id was deleted, in the background.
        /// </summary>
        public void LayoutDeleted(UiKey id)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(LayoutDeleted)}");
            Log.Info($"Received {nameof(LayoutDeleted)} command");
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await _layoutController.LayoutDeleted(id);
            }), Log, $"Failed to delete layout");
        }

        /// <summary>
        /// Begin half of a save-as. The workspace manager copies the layout under the new name and
        /// yields the new layout's key.
        /// </summary>
        public IAsyncResult BeginLayoutSavedAsAsync(UiKey id, string saveAsName, AsyncCallback callback, object asyncState)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(BeginLayoutSavedAsAsync)}");
            Log.Info($"Received LayoutSavedAs command; id: {id}, saveAsName: {saveAsName}");
            // The continuation turns a failed save into UiKey.Empty after logging it. End
            // therefore always receives a completed task, and the client sees UiKey.Empty instead
            // of a fault.
            return _workspaceManager.LayoutSavedAs(id, saveAsName).ContinueWith(t =>
            {
                try
                {
                    // Wait rethrows a faulted or cancelled save as an AggregateException, which
                    // the catch logs before returning UiKey.Empty.
                    t.Wait();
                    return t.Result;
                }
                catch (Exception ex)
                {
                    Log.Error($"Failed to save layout as", ex);
                    return UiKey.Empty;
                }
            }).ToApm(
                callback, asyncState);
        }

        /// <summary>
        /// Returns the new layout's key, or UiKey.Empty when the save failed in the continuation
        /// above.
        /// </summary>
        public UiKey EndLayoutSavedAsAsync(IAsyncResult completedTask)
        {
            using var correlationIdContext = LogContextExtensions.CreateCorrelationIdContext($"{nameof(WorkspaceClientService)}.{nameof(EndLayoutSavedAsAsync)}");
            Log.Info("LayoutSavedAs command finished");
            return completedTask.EndAsyncResultTask<UiKey>(
                "Error while Saving As Layout");
        }

        /// <summary>
        /// Each call starts a fresh DeleteAllRunningWindows and returns it in an array. Callers can
        /// then await it with Task.WhenAll or add it to a larger list, as LayoutSaved does. Calling
        /// the method is what starts the deletion, not awaiting the result.
        /// </summary>
        private Task[] GenerateDiscardRunningLayoutTasks()
        {
            return new[]
            {
                _windowsLayoutController.DeleteAllRunningWindows()
            };
        }
    }
}
