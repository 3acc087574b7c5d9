/*
 * Keeps the host-side registry of remote areas and routes commands for their views to the matching
 * controller. Each area pairs a host tab area with a view served by another process over IPC
 * channels. Produce looks up or creates an area and starts building its UI component; a background
 * continuation then wires up a RemoteViewController and raises NewAreaBound. Process tracking lets
 * an exited process close its views through CloseClient. Areas live in a map keyed by area id, a
 * derived index keyed by remote view id, and a dead-area map filled by MarkAreasAsDead, all behind
 * one lock, and the index is rebuilt after each change to the live map. Most public commands
 * resolve the controller by remote view id and log and return early when none is found, while
 * workspace-level requests are only forwarded as events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Logging;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using GarlaTro.UI.WinAPI;
using GarlaTro.Infrastructure.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Owns the RemoteArea instances it holds, live or dead, and disposes them in Dispose, in
    /// CloseClient after an approved close, or in MarkAreasAsDead when a stale dead entry is
    /// replaced.
    /// </summary>
    internal class RemoteViewsController : IRemoteViewsController, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewsController>();

        /// <summary>
        /// Tracers notified through Trace after view operations; the array must be non-null but may
        /// be empty, in which case tracing does nothing.
        /// </summary>
        private readonly IRemoteViewsTracer[] _tracers;

        /// <summary>
        /// Builds the UI component for an area; handed to RemoteArea.Build when Produce creates a
        /// brand-new area.
        /// </summary>
        private readonly IUiFactory<IUiComponent, IRemoteViewModelPromise> _viewFactory;

        /// <summary>
        /// Creates IPC channel operation providers for view, menu and extension service addresses,
        /// each using the binding from _ipcDescriptor.
        /// </summary>
        private readonly IServiceChannelOperationProviderFactory _serviceChannelOperationProviderFactory;

        private readonly IRemoteMenuFactory _remoteMenuFactory;

        /// <summary>
        /// Used to marshal window operations onto the UI thread, and passed to each
        /// RemoteViewController.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;

        /// <summary>
        /// Built in the constructor from the supplied background TaskScheduler; it schedules
        /// Produce continuations and is shared with service facades and controllers.
        /// </summary>
        private readonly TaskFactory _backgroundTaskFactory;

        private readonly IApplicationProxy _applicationProxy;

        private readonly IVisualUtilities _visualUtilities;

        private readonly IWindowsApi _windowsApi;

        private readonly IIpcDescriptor _ipcDescriptor;

        private readonly IOverlayWindowBehaviorStrategySelector _overlayWindowBehaviorStrategySelector;

        private readonly IRemoteViewFocusHandler _remoteViewFocusHandler;

        private readonly ISerializer _componentLayoutSerializer;

        /// <summary>
        /// Reactive scheduler passed through to each RemoteViewController.
        /// </summary>
        private readonly IScheduler _backgroundScheduler;

        private readonly IExternalProcessTracker _externalProcessTracker;

        private readonly ITabCloseUserRequestSink _tabCloseUserRequestSink;

        private readonly IUiRepository _uiRepository;

        private readonly ILogContextProvider _logContextProvider;

        /// <summary>
        /// Live areas keyed by area id; this is the map from which the remote view id index is
        /// rebuilt.
        /// </summary>
        private readonly Dictionary<UiKey, RemoteArea> _remoteAreaIdToAreaMap = new Dictionary<UiKey, RemoteArea>();

        /// <summary>
        /// Areas moved out of the live map by MarkAreasAsDead. They are kept so CloseClient and the
        /// per-view commands can still reach their controller until the client closes.
        /// </summary>
        private readonly Dictionary<UiKey, RemoteArea> _remoteAreaIdToDeadAreasMap = new Dictionary<UiKey, RemoteArea>();

        /// <summary>
        /// Guards the area maps; methods whose names end in NoLock expect the caller to already
        /// hold it.
        /// </summary>
        private readonly object _remoteAreaMapAccess = new object();

        /// <summary>
        /// Derived index from remote view id to live area. BuildRemoteViewIdSearchableNoLock
        /// replaces it wholesale, so the field is not readonly. Areas with an empty view id are
        /// left out.
        /// </summary>
        private Dictionary<UiKey, RemoteArea> _remoteViewIdToAreaSearchable = new Dictionary<UiKey, RemoteArea>();

        /// <summary>
        /// Every event starts with an empty delegate, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<IRemoteViewControllerSet> NewAreaBound = delegate { };

        public event Action<UiKey> ActivateUnknownWindow = delegate { };

        public event Action<IWindow> RemoveWindowRequested = delegate { };
        public event Action<IWindow> CloseWindowRequested = delegate { };

        public event Action<UiKey> SaveAndCloseWindowRequested = delegate { };
        public event Action SaveAndCloseWorkspaceRequested = delegate { };
        public event Action CloseWorkspaceWithoutSavingRequested = delegate { };
        public event Action CloseAllViewsRequested = delegate { };
        public event Action SaveWorkspaceRequested = delegate { };
        public event Action<UiKey> ExitWorkspaceWithConfirmationRequested = delegate { };
        public event Action<UiKey> AreaClosingActionPerformed = delegate { };

        /// <summary>
        /// Validates most dependencies with Guard and stores them. It also subscribes to process
        /// exit notifications, so a client process that exits gets its views closed.
        /// </summary>
        public RemoteViewsController(
            IUiFactory<IUiComponent, IRemoteViewModelPromise> viewFactory,
            IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
            IRemoteMenuFactory remoteMenuFactory,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            IApplicationProxy applicationProxy,
            IVisualUtilities visualUtilities,
            IWindowsApi windowsApi,
            IIpcDescriptor ipcDescriptor,
            IOverlayWindowBehaviorStrategySelector overlayWindowBehaviorStrategySelector,
            IRemoteViewFocusHandler remoteViewFocusHandler,
            ISerializer componentLayoutSerializer,
            IUiRepository uiRepository,
            IExternalProcessTracker externalProcessTracker,
            ITabCloseUserRequestSink tabCloseUserRequestSink,
            [Prerequisite(typeof(MultiplePrerequisite<IRemoteViewsTracer>))] IRemoteViewsTracer[] tracers,
            IScheduler backgroundScheduler,
            ILogContextProvider logContextProvider)
        {
            Guard.ArgumentIsNotNull(
                serviceChannelOperationProviderFactory,
                "serviceChannelOperationProviderFactory");
            Guard.ArgumentIsNotNull(
                viewFactory,
                "viewFactory");
            Guard.ArgumentIsNotNull(remoteMenuFactory, "remoteMenuFactory");
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskScheduler");
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");
            Guard.ArgumentIsNotNull(tracers, "tracers");
            Guard.ArgumentIsNotNull(applicationProxy, "applicationProxy");
            Guard.ArgumentIsNotNull(windowsApi, "windowsApi");
            Guard.ArgumentIsNotNull(ipcDescriptor, "ipcDescriptor");
            Guard.ArgumentIsNotNull(visualUtilities, "visualUtilities");
            Guard.ArgumentIsNotNull(
                overlayWindowBehaviorStrategySelector,
                "overlayWindowBehaviorStrategySelector");
            Guard.ArgumentIsNotNull(remoteViewFocusHandler, "remoteViewFocusHandler");
            Guard.ArgumentIsNotNull(backgroundScheduler, "backgroundScheduler");
            Guard.ArgumentIsNotNull(externalProcessTracker, "externalProcessTracker");
            Guard.ArgumentIsNotNull(tabCloseUserRequestSink, "tabCloseUserRequestSink");
            Guard.ArgumentIsNotNull(uiRepository, "uiRepository");

            _tracers = tracers;
            _componentLayoutSerializer = componentLayoutSerializer;
            _backgroundScheduler = backgroundScheduler;
            _viewFactory = viewFactory;
            _serviceChannelOperationProviderFactory = serviceChannelOperationProviderFactory;
            _remoteMenuFactory = remoteMenuFactory;
            _uiTaskFactory = uiTaskFactory;
            // The scheduler itself is not kept; BuildRemoteTabViewController reaches it again
            // through _backgroundTaskFactory.Scheduler.
            _backgroundTaskFactory = new TaskFactory(backgroundTaskScheduler);
            _applicationProxy = applicationProxy;
            _visualUtilities = visualUtilities;
            _windowsApi = windowsApi;
            _ipcDescriptor = ipcDescriptor;
            _uiRepository = uiRepository;
            _overlayWindowBehaviorStrategySelector = overlayWindowBehaviorStrategySelector;
            _remoteViewFocusHandler = remoteViewFocusHandler;
            _externalProcessTracker = externalProcessTracker;
            _tabCloseUserRequestSink = tabCloseUserRequestSink;
            // From here on, OnProcessExited may run for any view that Produce starts tracking.
            _externalProcessTracker.ProcessExited += OnProcessExited;
            _logContextProvider = logContextProvider;
        }

        #region Remote view API

        /// <summary>
        /// Binds a registration from a remote process to an area and starts building its view. The
        /// area is looked up by area id, then by remote view id, and is created only when both fail
        /// and ShowOnlyIfAreaPrepared is unset. The controller itself is wired up later, on a
        /// background continuation.
        /// </summary>
        public void Produce(RemoteViewRegistrationRequest request)
        {
            Guard.ArgumentIsNotNull(request, "request");
            Guard.ArgumentIsNotEmpty(request.RemoteViewAddress, "request.RemoteViewAddress");
            // Empty container, initial region and area keys are rejected up front.
            Guard.AreNotEqual(request.RemoteContentContainerKey, UiKey.Empty);
            Guard.AreNotEqual(request.InitialRegionKey, UiKey.Empty);
            Guard.AreNotEqual(request.RemoteViewAreaId, UiKey.Empty);

            // Channel providers are created before the lock is taken; the menu channel exists only
            // when the request carries a menu address.
            var hwndViewChannelOperationProvider =
                _serviceChannelOperationProviderFactory.Create<INativeHandleContractService>(
                    request.RemoteViewAddress, _ipcDescriptor.Binding);
            var hwndMenuViewChannelOperationProvider = request.RemoteMenuViewAddress != null
                ? _serviceChannelOperationProviderFactory.Create<INativeHandleContractService>(
                    request.RemoteMenuViewAddress, _ipcDescriptor.Binding)
                : null;

            RemoteArea area;
            lock (_remoteAreaMapAccess)
            {
                // Lookup, creation and association all happen under one lock, so two concurrent
                // Produce calls for the same area id cannot both create it.
                if (!_remoteAreaIdToAreaMap.TryGetValue(request.RemoteViewAreaId, out area))
                {
                    // With ShowOnlyIfAreaPrepared set, only an area already present in the live
                    // map can host the view, so an unknown area id drops the request.
                    if (request.ShowOnlyIfAreaPrepared)
                    {
                        Logger.InfoFormat(
                            "AreaId: {0} for RemoteViewId: {1} is not found in area map and ShowOnlyIfAreaPrepared flag is set, skipping view",
                            request.RemoteViewAreaId,
                            request.RemoteViewId);
                        return;
                    }

                    Logger.DebugFormat(
                        "AreaId: {0} for RemoteViewId: {1} is not found in area map, falling back to backward compatible search by RemoteViewId",
                        request.RemoteViewAreaId,
                        request.RemoteViewId);
                    // Backward-compatible path: an area whose current remote view id equals the
                    // request's is reused, even though its area id differs.
                    if (!_remoteViewIdToAreaSearchable.TryGetValue(request.RemoteViewId, out area))
                    {
                        Logger.DebugFormat(
                            "AreaId: {0} for RemoteViewId: {1} is not found anywhere, creating new",
                            request.RemoteViewAreaId,
                            request.RemoteViewId);
                        // For a brand-new area, an existing area whose content container is the
                        // requested initial region, and whose controller is already warmed up,
                        // supplies the region key used as the restore hint. Areas with an empty
                        // container key are skipped, so an empty region key never matches.
                        var containerArea = _remoteAreaIdToAreaMap.Values
                            .Where(existingArea => !existingArea.RemoteContentContainerKey.IsEmpty)
                            .FirstOrDefault(
                                existingArea => existingArea.RemoteContentContainerKey == request.InitialRegionKey);
                        // Example: area X has container key R, R equals the request's
                        // InitialRegionKey, and X's warm-up task finished, so X's controller's
                        // RegionKey becomes the hint. If X is still warming up, faulted, canceled
                        // or absent, the hint is UiKey.Empty; a null containerArea gives a null
                        // Status, which never equals RanToCompletion.
                        var restoreHintKey = containerArea?.RemoteViewControllerWarmUpTask.Status == TaskStatus.RanToCompletion
                            ? containerArea.RemoteViewControllerWarmUpTask.Result.RegionKey
                            : UiKey.Empty;
                        area = RemoteArea.Build(
                            request,
                            _viewFactory,
                            restoreHintKey);
                        // A new area is stored under the requested area id.
                        _remoteAreaIdToAreaMap.Add(request.RemoteViewAreaId, area);
                    }
                }

                // Associating the request may change the area's remote view id, so the view id
                // index is rebuilt right after, still under the lock.
                area.AssociateWithRequest(request);
                BuildRemoteViewIdSearchableNoLock();
            }

            // Building the UI component is asynchronous, and the continuation runs through the
            // background task factory rather than on the caller's thread.
            area.ProduceUiComponent(request, hwndViewChannelOperationProvider)
                .ContinueWith(
                    uiComponentTask =>
                    {
                        // The index is rebuilt again before any checks, so later lookups see the
                        // area as it is once the component task has finished.
                        lock (_remoteAreaMapAccess)
                        {
                            BuildRemoteViewIdSearchableNoLock();
                        }

                        // A canceled or faulted task, or a component that is already destroyed, is
                        // treated as an abandoned view. The remote side is asked to close first,
                        // then the area is dropped from the live map by its requested id; Remove
                        // on a missing key just returns false.
                        if (uiComponentTask.IsCanceled || uiComponentTask.Exception != null
                            || uiComponentTask.Result.IsDestroyed)
                        {
                            if (uiComponentTask.Exception != null)
                            {
                                Logger.ErrorFormat(
                                    "Remote view controller {0} was not created. Error occurred",
                                    uiComponentTask.Exception.Flatten(),
                                    request.RemoteViewId);
                            }

                            CloseAbandonedView(request, hwndViewChannelOperationProvider);

                            lock (_remoteAreaMapAccess)
                            {
                                _remoteAreaIdToAreaMap.Remove(request.RemoteViewAreaId);
                                BuildRemoteViewIdSearchableNoLock();
                            }

                            return;
                        }

                        var uiComponent = uiComponentTask.Result;

                        // The controller is built outside the lock, since that step creates
                        // services and initializes the menu and overlay.
                        var remoteViewController = InitializeController(
                            request,
                            uiComponent,
                            hwndViewChannelOperationProvider,
                            hwndMenuViewChannelOperationProvider);

                        Trace(t => t.Produced(request.RemoteViewId));

                        lock (_remoteAreaMapAccess)
                        {
                            // The controller is stored on the area captured earlier, before the
                            // live map is checked again.
                            area.SetController(remoteViewController);

                            // Between the first lookup and now, the area may have left the live
                            // map through CloseClient, MarkAreasAsDead, Dispose or another failure
                            // path. NewAreaBound is raised only if the area id, or failing that
                            // the remote view id, still resolves to a live area.
                            if (!_remoteAreaIdToAreaMap.TryGetValue(request.RemoteViewAreaId, out area))
                            {
                                Logger.DebugFormat(
                                    "AreaId: {0} for RemoteViewId: {1} is not found in area map, falling back to backward compatible search by RemoteViewId",
                                    request.RemoteViewAreaId,
                                    request.RemoteViewId);
                                if (_remoteViewIdToAreaSearchable.TryGetValue(request.RemoteViewId, out area))
                                {
                                    Logger.WarnFormat(
                                        "AreaId: {0} is found via RemoteViewId: {1}. Ask app owner to update on Workspaces API instead of old-fashioned playing with old mission control layouts",
                                        request.RemoteViewAreaId,
                                        request.RemoteViewId);
                                }
                                else
                                {
                                    // No live area claims the view any more, so the remote side is
                                    // told to close and no binding event is raised.
                                    CloseAbandonedView(request, hwndViewChannelOperationProvider);
                                    return;
                                }
                            }
                        }

                        // Raised after the lock is released, so handlers run without holding it.
                        NewAreaBound(remoteViewController.ControllerSet);
                    },
                    _backgroundTaskFactory);

            // Tracking starts as soon as the build is scheduled, before the continuation runs. If
            // the process exits early, CloseClient can end up waiting on the area's warm-up task
            // through TryGetRemoteViewController.
            _externalProcessTracker.StartTracking(request.RemoteViewId, request.ProcessId);
        }

        /// <summary>
        /// Closes the view with the given remote view id once its controller approves, then removes
        /// and disposes the area it lived in, whether live or dead. Process tracking is stopped
        /// first, even when no view is found.
        /// </summary>
        public void CloseClient(UiKey remoteViewId)
        {
            Logger.DebugFormat("CloseClient started {0}", remoteViewId);
            _externalProcessTracker.StopTracking(remoteViewId);

            // This may block until the view's controller finishes warming up.
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("CloseClient request to close non existing view {0} received", remoteViewId);
                return;
            }

            try
            {
                // Close returns false when closing is not approved; the area then stays registered
                // and only the trace is emitted.
                if (remoteViewController.Close())
                {
                    Logger.DebugFormat("CloseClient disposing view {0}", remoteViewId);

                    // A live area is removed from the map under the lock but disposed after the
                    // lock is released. A dead area is removed and disposed while the lock is
                    // still held.
                    if (TryGetRemoteArea(remoteViewId, out var area))
                    {
                        lock (_remoteAreaMapAccess)
                        {
                            _remoteAreaIdToAreaMap.Remove(area.RemoteAreaId);
                            BuildRemoteViewIdSearchableNoLock();
                        }

                        area.Dispose();
                    }
                    else
                    {
                        lock (_remoteAreaMapAccess)
                        {
                            Logger.DebugFormat("CloseClient, searching in dead areas for view {0}", remoteViewId);
                            // Reached when the view was moved to the dead map by MarkAreasAsDead;
                            // the first dead area with this remote view id is the one removed.
                            if (TryGetDeadRemoteArea(remoteViewId, out var deadArea))
                            {
                                Logger.DebugFormat("CloseClient, dead area for view {0} is found disposing", remoteViewId);
                                _remoteAreaIdToDeadAreasMap.Remove(deadArea.RemoteAreaId);
                                deadArea.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    Logger.DebugFormat("CloseClient was not approved {0}", remoteViewId);
                }

                // The Closed trace is emitted whether or not closing was approved.
                Trace(t => t.Closed(remoteViewId));
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown; OnProcessExited catches them view by view.
                Logger.Error("CloseClient failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the layout of a live area's controller only when its warm-up task has already
        /// finished. Otherwise, including for unknown or dead areas, the result is a task carrying
        /// null.
        /// </summary>
        public Task<SerializedRemoteAreaLayout> GetAreaLayout(UiKey areaId)
        {
            RemoteArea remoteArea;
            lock (_remoteAreaMapAccess)
            {
                _remoteAreaIdToAreaMap.TryGetValue(areaId, out remoteArea);
            }

            // Wait(0) does not block; it only reports whether the warm-up task has already
            // completed.
            if (remoteArea != null && remoteArea.RemoteViewControllerWarmUpTask.Wait(0))
            {
                var remoteViewController = remoteArea.RemoteViewControllerWarmUpTask.Result;
                if (remoteViewController != null)
                {
                    // The layout itself is fetched asynchronously from the controller.
                    return remoteViewController.GetLayout();
                }
            }

            return ((SerializedRemoteAreaLayout)null).FromValue();
        }

        /// <summary>
        /// Resolves a host window by id on the caller's thread. On the UI thread it then restores
        /// the window if minimized and activates it, so a minimized window comes back into view.
        /// Unknown ids are passed on to ActivateUnknownWindow subscribers.
        /// </summary>
        public void ActivateWindow(UiKey windowId)
        {
            if (_uiRepository.TryResolveController(windowId, out IWindow window))
            {
                _uiTaskFactory.StartNew(
                    delegate
                        {
                            if (window.WindowState == WindowState.Minimized)
                            {
                                window.Restore();
                            }

                            window.Activate();
                        });
            }
            else
            {
                Logger.WarnFormat("Trying to activate unknown window with id: {0}", windowId);
                ActivateUnknownWindow(windowId);
            }
        }

        public void ToggleTopmost(UiKey windowId)
        {
            if (_uiRepository.TryResolveController(windowId, out IWindow window))
            {
                // Both the read and the write of IsTopmost happen inside the UI-thread task, so
                // the toggle uses the value current when the task runs.
                _uiTaskFactory.StartNew(() => window.IsTopmost = !window.IsTopmost);
            }
            else
            {
                Logger.WarnFormat("Trying to toggle topmost property of unknown window with id: {0}", windowId);
            }
        }

        /// <summary>
        /// This method and the five after it only raise their events; the work itself is done by
        /// subscribers.
        /// </summary>
        public void SaveAndCloseWindow(UiKey windowId)
        {
            SaveAndCloseWindowRequested(windowId);
        }

        public void SaveAndCloseWorkspace()
        {
            SaveAndCloseWorkspaceRequested();
        }

        public void CloseWorkspaceWithoutSaving()
        {
            CloseWorkspaceWithoutSavingRequested();
        }

        public void SaveWorkspace()
        {
            SaveWorkspaceRequested();
        }

        public void ExitWorkspaceWithConfirmation(UiKey setId)
        {
            ExitWorkspaceWithConfirmationRequested(setId);
        }

        public void CloseAllViews()
        {
            CloseAllViewsRequested();
        }

        /// <summary>
        /// Adds a placeholder area for a component being restored, before any remote view has been
        /// produced for it, so a later Produce with the same area id finds it. An empty id throws,
        /// and Dictionary.Add throws if the id is already registered.
        /// </summary>
        public void RegisterRestoringComponent(UiKey areaId, IRemoteViewRestorationContext restorationContext)
        {
            lock (_remoteAreaMapAccess)
            {
                if (areaId.IsEmpty)
                {
                    throw new InvalidOperationException("Area id cannot be empty when registered for restoring");
                }

                Logger.DebugFormat("Restoring area: {0}", areaId);
                _remoteAreaIdToAreaMap.Add(areaId, RemoteArea.BuildRestoring(restorationContext, areaId));
                BuildRemoteViewIdSearchableNoLock();
            }
        }

        /// <summary>
        /// Adds an area that is waiting for content. Unlike RegisterRestoringComponent, the id is
        /// not checked for emptiness, and a duplicate id makes Add throw ArgumentException.
        /// </summary>
        public void RegisterArea(UiKey areaId, RemoteAreaContext areaContext)
        {
            lock (_remoteAreaMapAccess)
            {
                _remoteAreaIdToAreaMap.Add(areaId, RemoteArea.BuildWaitingForContent(areaContext, areaId));
                BuildRemoteViewIdSearchableNoLock();
            }
        }

        /// <summary>
        /// Moves the given areas from the live map to the dead map without disposing them, so their
        /// views stay reachable by remote view id until CloseClient. Ids not found in the live map
        /// are skipped.
        /// </summary>
        public void MarkAreasAsDead(UiKey[] areaIds)
        {
            lock (_remoteAreaMapAccess)
            {
                foreach (var areaId in areaIds)
                {
                    if (_remoteAreaIdToAreaMap.TryGetValue(areaId, out var area))
                    {
                        _remoteAreaIdToAreaMap.Remove(areaId);
                        // A dead entry still held under the same area id is disposed first, with
                        // any exception logged, so the Add below cannot meet a duplicate key.
                        if (_remoteAreaIdToDeadAreasMap.TryGetValue(areaId, out var deadArea))
                        {
                            Logger.WarnFormat(
                                "Dead area has not been closed - areaId: {0}, remoteViewId: {1}",
                                deadArea.RemoteAreaId,
                                deadArea.RemoteViewId);

                            _remoteAreaIdToDeadAreasMap.Remove(areaId);
                            try
                            {
                                deadArea.Dispose();
                            }
                            catch (Exception ex)
                            {
                                Logger.WarnFormat(
                                    "Exception on disposing dead area - areaId: {0}, remoteViewId: {1}",
                                    ex,
                                    deadArea.RemoteAreaId,
                                    deadArea.RemoteViewId);
                            }
                        }

                        _remoteAreaIdToDeadAreasMap.Add(areaId, area);
                    }
                }

                // A single index rebuild covers the whole batch.
                BuildRemoteViewIdSearchableNoLock();
            }
        }

        /// <summary>
        /// Called by the process tracker with all views of an exited process. Each view is closed
        /// separately, so one failure does not stop the others.
        /// </summary>
        private void OnProcessExited(UiKey[] remoteViewIds)
        {
            Logger.DebugFormat(
                "Process exited for remote views: {0}",
                string.Join(", ", remoteViewIds));
            foreach (var remoteViewId in remoteViewIds)
            {
                try
                {
                    CloseClient(remoteViewId);
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Failed to close tab for remote window {0}", ex, remoteViewId);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the controller, then initializes its menu before its HWND overlay.
        /// </summary>
        private IRemoteViewController InitializeController(
            RemoteViewRegistrationRequest request,
            IUiComponent uiComponent,
            IChannelOperationProvider<INativeHandleContractService> hwndViewChannelOperationProvider,
            IChannelOperationProvider<INativeHandleContractService> hwndMenuViewChannelOperationProvider)
        {
            var remoteViewController = BuildRemoteTabViewController(
                request,
                uiComponent,
                hwndViewChannelOperationProvider,
                hwndMenuViewChannelOperationProvider);

            remoteViewController.InitializeMenu();
            remoteViewController.InitializeHwndOverlay();

            return remoteViewController;
        }

        private IRemoteViewController BuildRemoteTabViewController(
            RemoteViewRegistrationRequest request,
            IUiComponent uiComponent,
            IChannelOperationProvider<INativeHandleContractService> hwndViewChannelOperationProvider,
            IChannelOperationProvider<INativeHandleContractService> hwndMenuViewChannelOperationProvider)
        {
            // Pulls the host-side controllers, such as the window, badge and tab status
            // controllers, out of the component for this remote view id.
            var controllerSet = RemoteViewControllerSet.ExtractControllers(
                uiComponent,
                request.RemoteViewId);

            // Channels for the request's extension services are created with the same factory and
            // IPC descriptor as the view channel.
            var remoteClientServiceExtensionsSet = new RemoteClientServiceExtensionsSet(
                request.ExtensionDescriptors,
                _serviceChannelOperationProviderFactory,
                _ipcDescriptor);

            // Combines the view channel and the extensions into one facade, which the controller
            // uses to reach the remote process.
            var serviceFacade = new RemoteClientServiceFacade(
                request,
                hwndViewChannelOperationProvider,
                remoteClientServiceExtensionsSet,
                _componentLayoutSerializer,
                _logContextProvider,
                _backgroundTaskFactory);

            // The menu channel is null when the request had no menu address.
            var controller = new RemoteViewController(
                controllerSet,
                request.RemoteContentContainerKey,
                request.RemoteViewHandle,
                request.MenuVersion,
                serviceFacade,
                hwndMenuViewChannelOperationProvider,
                _remoteMenuFactory,
                _remoteViewFocusHandler,
                _applicationProxy,
                _visualUtilities,
                _windowsApi,
                _uiTaskFactory,
                _backgroundTaskFactory.Scheduler,
                _overlayWindowBehaviorStrategySelector,
                _tabCloseUserRequestSink,
                _backgroundScheduler);

            return controller;
        }

        /// <summary>
        /// Returns the controller of a live area only when its warm-up task completed successfully;
        /// unknown, dead, pending, faulted or canceled areas give null. Unlike
        /// TryGetRemoteViewController, it never blocks.
        /// </summary>
        public IRemoteViewController TryGetRemoteAreaController(UiKey areaId)
        {
            lock (_remoteAreaMapAccess)
            {
                RemoteArea remoteArea;
                _remoteAreaIdToAreaMap.TryGetValue(areaId, out remoteArea);

                return remoteArea is { RemoteViewControllerWarmUpTask: { IsCompleted: true, IsFaulted: false, IsCanceled: false } }
                    ? remoteArea.RemoteViewControllerWarmUpTask.Result
                    : null;
            }
        }

        /// <summary>
        /// Under the lock, takes a snapshot of all live and dead areas and clears every map, then
        /// disposes the areas after releasing it. An exception from any dispose ends the loop and
        /// is logged rather than rethrown.
        /// </summary>
        public void Dispose()
        {
            Logger.InfoFormat("Disposing RemoteViewsController");
            try
            {
                IDisposable[] disposables;
                lock (_remoteAreaMapAccess)
                {
                    disposables = _remoteAreaIdToAreaMap.Values
                        .Concat(_remoteAreaIdToDeadAreasMap.Values)
                        .Cast<IDisposable>()
                        .ToArray();
                    _remoteAreaIdToAreaMap.Clear();
                    _remoteViewIdToAreaSearchable.Clear();
                    _remoteAreaIdToDeadAreasMap.Clear();
                }

                foreach (var disposable in disposables)
                {
                    disposable.Dispose();
                }

                Logger.InfoFormat("Disposed RemoteViewsController");
            }
            catch (Exception exception)
            {
                Logger.Error("Disposed RemoteViewsController with error", exception);
            }
        }

        /// <summary>
        /// Finds the area by remote view id, first in the live index and then in the dead map, and
        /// waits for its controller. Result blocks until the warm-up task finishes. Cancellation,
        /// whether wrapped in AggregateException or thrown directly, yields false, while other
        /// failures propagate to the caller.
        /// </summary>
        private bool TryGetRemoteViewController(UiKey remoteViewId, out IRemoteViewController controller)
        {
            controller = null;

            // When the live lookup fails, area is reassigned by the dead lookup.
            if (!TryGetRemoteArea(remoteViewId, out var area) && !TryGetDeadRemoteArea(remoteViewId, out area))
            {
                return false;
            }

            try
            {
                controller = area.RemoteViewControllerWarmUpTask.Result;
            }
            catch (AggregateException ex)
            {
                if (ex.InnerException is OperationCanceledException)
                {
                    return false;
                }

                throw;
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            // After the possibly long wait, the view id is checked again under the lock.
            lock (_remoteAreaMapAccess)
            {
                if (area.RemoteViewId != remoteViewId)
                {
                    // was replaced while waiting for the controller
                    controller = null;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads only the live index; the out value is null when the id is absent.
        /// </summary>
        private bool TryGetRemoteArea(UiKey remoteViewId, out RemoteArea area)
        {
            lock (_remoteAreaMapAccess)
            {
                _remoteViewIdToAreaSearchable.TryGetValue(remoteViewId, out area);
            }

            return area != null;
        }

        /// <summary>
        /// Linear scan of the dead areas that returns the first one carrying the remote view id, or
        /// null.
        /// </summary>
        private bool TryGetDeadRemoteArea(UiKey remoteViewId, out RemoteArea deadArea)
        {
            deadArea = _remoteAreaIdToDeadAreasMap.Values.FirstOrDefault(a => a.RemoteViewId == remoteViewId);

            return deadArea != null;
        }

        /// <summary>
        /// Asks the remote view to close over its channel when no host area will show it. Failures
        /// are logged and swallowed, so the caller's cleanup continues.
        /// </summary>
        private void CloseAbandonedView(
            RemoteViewRegistrationRequest request,
            IChannelOperationProvider<INativeHandleContractService> hwndViewChannelOperationProvider)
        {
            Logger.WarnFormat(
                "Closing remote view {0} since host tab was closed before client connected",
                request.RemoteViewId);
            try
            {
                hwndViewChannelOperationProvider.Do(s => s.CloseRequest(), _logContextProvider);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to close view remotely", ex);
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the remote view id index from the live map and swaps in the new dictionary; the
        /// caller must hold _remoteAreaMapAccess. ToDictionary throws ArgumentException if two live
        /// areas carry the same non-empty remote view id, and dead areas are never indexed.
        /// </summary>
        private void BuildRemoteViewIdSearchableNoLock()
        {
            _remoteViewIdToAreaSearchable = _remoteAreaIdToAreaMap.Values
                .Where(area => !area.RemoteViewId.IsEmpty)
                .ToDictionary(area => area.RemoteViewId, a => a);
        }

        /// <summary>
        /// Starts the action for each tracer asynchronously through BeginInvoke and returns without
        /// waiting; completion and exceptions are not observed here.
        /// </summary>
        private void Trace(Action<IRemoteViewsTracer> traceAction)
        {
            foreach (var tracer in _tracers)
            {
                traceAction.BeginInvoke(tracer, null, null);
            }
        }

        #region Public Api

        /// <summary>
        /// Most per-view commands below follow one pattern. They resolve the controller, possibly
        /// blocking on warm-up, log at info level and return a default when it is missing, and
        /// otherwise delegate to it; some also trace the outcome.
        /// </summary>
        public bool Show(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("Show request for non existing view {0} received", remoteViewId);
                return false;
            }

            var shown = remoteViewController.Show();
            // The trace carries the controller's own result, so a refused show is reported as
            // false.
            Trace(t => t.Shown(remoteViewId, shown));
            return shown;
        }

        public bool Hide(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("Hide request for non existing view {0} received", remoteViewId);
                return false;
            }

            var hidden = remoteViewController.Hide();
            Trace(t => t.Hidden(remoteViewId, hidden));
            return hidden;
        }

        public void SetTitle(string title, UiKey remoteViewId)
        {
            // The title is validated before the lookup, so an empty title throws even for an
            // unknown view.
            Guard.ArgumentIsNotEmpty(title, "title");

            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetTitle request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetTitle(title);
            Trace(t => t.TitleChanged(remoteViewId, title));
        }

        public void ChangeClientMenuVisibility(bool visible, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("ChangeClientMenuVisibility request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetMenuVisibility(visible);
            Trace(t => t.MenuVisibilityChanged(remoteViewId, visible));
        }

        public void SetViewButtons(ViewButtons viewButtons, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetViewButtons request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetViewButtons(viewButtons);
            Trace(t => t.ViewButtonsChanged(remoteViewId, viewButtons));
        }

        public void SetCanBeClosed(bool canBeClosed, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetCanBeClosed request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetCanBeClosed(canBeClosed);
        }

        public void SetSizingMode(SizingMode sizingMode, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetSizingMode request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetSizingMode(sizingMode);

            Trace(t => t.SizingModeChanged(remoteViewId, sizingMode));
        }

        public void SetIsSizeControlled(bool isSizeControlled, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetIsSizeControlled request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetIsSizeControlled(isSizeControlled);

            Trace(t => t.IsSizeControlledChanged(remoteViewId, isSizeControlled));
        }

        public void SetSizeToContent(SizeToContent sizeToContent, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetSizeToContent request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetSizeToContent(sizeToContent);

            Trace(t => t.SizeToContentChanged(remoteViewId, sizeToContent));
        }

        public void SetMinSize(Size size, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetMinSize request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetMinSize(size);

            Trace(t => t.MinSizeChanged(remoteViewId, size));
        }

        public void SetMaxSize(Size size, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetMaxSize request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetMaxSize(size);

            Trace(t => t.MaxSizeChanged(remoteViewId, size));
        }

        public void SetSize(Size size, UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetSize request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetSize(size);
            Trace(t => t.SizeChanged(remoteViewId, size));
        }

        public bool Activate(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("Activate request for non existing view {0} received", remoteViewId);
                return false;
            }

            var activated = remoteViewController.Activate();
            Trace(t => t.Activated(remoteViewId, activated));

            return activated;
        }

        public bool BringToFront(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("BringToFront request for non existing view {0} received", remoteViewId);
                return false;
            }

            var broughtToFront = remoteViewController.BringToFront();
            Trace(t => t.BroughtToFront(remoteViewId, broughtToFront));

            return broughtToFront;
        }

        public bool ShowInactive(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("ShowInactive request for non existing view {0} received", remoteViewId);
                return false;
            }

            var broughtToFront = remoteViewController.ShowInactive();
            Trace(t => t.ShownInactive(remoteViewId, broughtToFront));

            return broughtToFront;
        }

        public void SetIcon(UiKey remoteViewId, byte[] iconBytes)
        {
            // Null icon bytes throw before the lookup; the bytes are passed on as given and are
            // not included in the trace.
            Guard.ArgumentIsNotNull(iconBytes, "iconBytes");

            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetIcon request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetIcon(iconBytes);
            Trace(t => t.IconChanged(remoteViewId));
        }

        public void StartAttractingAttention(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("StartAttractingAttention request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.StartAttractingAttention();
        }

        public void StopAttractingAttention(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("StopAttractingAttention request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.StopAttractingAttention();
        }

        public void SetContentSize(UiKey remoteViewId, Size desiredContentSize)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetContentSize request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetContentSize(desiredContentSize);
        }

        public void SetFlashingOptions(UiKey remoteViewId, FlashingDescriptor flashingDescriptor)
        {
            // The descriptor is checked before the view lookup, so a null descriptor throws
            // whether or not the view exists.
            if (flashingDescriptor == null)
            {
                throw new ArgumentNullException("flashingDescriptor");
            }

            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetFlashingOptions request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetFlashingOptions(flashingDescriptor);
        }

        public void SetWindowState(UiKey remoteViewId, WindowState windowState)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetWindowState request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetWindowState(windowState);
        }

        public IntPtr GetHwnd(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("GetHwnd request for non existing view {0} received", remoteViewId);
                // IntPtr.Zero signals that no view was found.
                return IntPtr.Zero;
            }

            return remoteViewController.GetHwnd();
        }

        public void SetLayoutSize(UiKey remoteViewId, Size size)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetLayoutSize request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.SetLayoutSize(size);
        }

        public void OnClicked(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("OnClicked request for non existing view {0} received", remoteViewId);
                return;
            }

            // Click handling goes through the shared focus handler, not the controller itself.
            _remoteViewFocusHandler.OnClicked(remoteViewController);
        }

        public void RemoveWindow(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("Window closing request for non existing view {0} received", remoteViewId);
                return;
            }

            // Only raises the event with the resolved host window; subscribers do the removal.
            RemoveWindowRequested(remoteViewController.ControllerSet.ResolveWindow());
        }

        /// <summary>
        /// Keyed by area id, not remote view id, and answered only by an already warmed-up live
        /// controller; null means no such controller is available.
        /// </summary>
        public AreaBeforeCloseResult RaiseOnBeforeClose(UiKey areaId)
        {
            var remoteViewController = TryGetRemoteAreaController(areaId);
            if (remoteViewController == null)
            {
                Logger.InfoFormat("OnBeforeClose requested for non-existing view: {0} received", areaId);
                return null;
            }

            return remoteViewController.RaiseOnBeforeClose(areaId);
        }

        /// <summary>
        /// Also keyed by area id; nothing happens when no warmed-up live controller exists.
        /// </summary>
        public void RaisePerformClosingAction(UiKey areaId)
        {
            var remoteViewController = TryGetRemoteAreaController(areaId);
            if (remoteViewController == null)
            {
                Logger.InfoFormat("RaisePerformClosingAction requested for non-existing view: {0} received", areaId);
                return;
            }

            remoteViewController.RaisePerformClosingAction();
        }

        /// <summary>
        /// Maps a remote view id back to its area id for AreaClosingActionPerformed; only live
        /// areas are consulted.
        /// </summary>
        public void ClosingActionPerformed(UiKey remoteViewId)
        {
            if (TryGetRemoteArea(remoteViewId, out var remoteArea))
            {
                AreaClosingActionPerformed(remoteArea.RemoteAreaId);
            }
            else
            {
                Logger.InfoFormat("No area is found found for remoteViewId: {0}", remoteViewId);
            }
        }

        /// <summary>
        /// A missing view yields a task carrying null rather than a faulted task.
        /// </summary>
        public Task<Size?> GetContainingWindowSize(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("GetContainingWindowSize request for non existing view {0} received", remoteViewId);
                return ((Size?)null).FromValue();
            }

            return remoteViewController.GetContainingWindowSize();
        }

        public void CloseArea(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("CloseArea request for non existing view {0} received", remoteViewId);
                return;
            }

            // A container holding a single component is closed as a whole window; otherwise only
            // this component is closed, through the user-aware close request.
            if(remoteViewController.ControllerSet.ContainerStateController.IsSingleComponent)
            {
                CloseWindowRequested(remoteViewController.ControllerSet.ResolveWindow());
            }
            else
            {
                remoteViewController.ControllerSet.UserAwareCloseRequestController.RequestCloseByUser();
            }
        }

        public void SetTabBadge(UiKey remoteViewId, ITabBadge badge)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetTabBadge request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.ControllerSet.BadgeController.Badge = badge;
        }

        public void SetTabStatusColor(UiKey remoteViewId, TabStatusColor tabStatusColor)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("SetTabStatusColor request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.ControllerSet.TabStatusColorController.TabStatusColor = tabStatusColor;
        }

        public bool GetIsTopmost(UiKey remoteViewId)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("GetIsTopmost request for non existing view {0} received", remoteViewId);
                return false;
            }

            // False when the window is not an ISafeWindowController or its IsTopmostSafe is false.
            var controller = remoteViewController.ControllerSet.ResolveWindow() as ISafeWindowController;
            return controller is { IsTopmostSafe: true };
        }

        /// <summary>
        /// Stores the content keys and the serialization flag on the controller; nothing is traced.
        /// </summary>
        public void AssocatedWithTab(UiKey remoteViewId, UiKey remoteContentKey, UiKey remoteContentFactoryKey, UiKey familyKey, bool isContentSerializationSupported)
        {
            if (!TryGetRemoteViewController(remoteViewId, out var remoteViewController))
            {
                Logger.InfoFormat("AssocatedWithTab request for non existing view {0} received", remoteViewId);
                return;
            }

            remoteViewController.RemoteContentKey = remoteContentKey;
            remoteViewController.RemoteContentFactoryKey = remoteContentFactoryKey;
            remoteViewController.RemoteContentFamilyKey = familyKey;
            remoteViewController.IsContentSerializationSupported = isContentSerializationSupported;
        }

        #endregion
    }
}
