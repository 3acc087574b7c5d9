/*
 * Exposes workspace operations to a remote client over WCF by forwarding each call to the
 * workspace manager, the layout service, the remote views controller or one of several status
 * services. Quick calls run synchronously. Longer ones take one of two asynchronous forms:
 * Begin/End pairs that wrap a manager task for WCF's asynchronous pattern, or requests that start
 * an operation in the cancellable operations pool and return its OperationId. For exit, the pool's
 * completion callback notifies the client through OperationFinished, and the client then fetches
 * the outcome with EndExitWorkspace. Windows opened by OpenWindows are also reported back through
 * the client service rather than in the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.Magneto.UI;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Implementation
{
    /// <summary>
    /// One instance serves every client call, and with Multiple concurrency those calls can run on
    /// it at the same time. The class holds only readonly injected services as state.
    /// UseSynchronizationContext false keeps calls off any UI synchronization context, and
    /// exception details are sent to callers in faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
       ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false,
       IncludeExceptionDetailInFaults = true)]
    internal sealed class WorkspaceService : IWorkspaceService
    {
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceService>();

        private readonly IWorkspaceManager _workspaceManager;
        private readonly IRemoteViewsController _remoteViewsController;
        private readonly ILayoutService _layoutService;
        /// <summary>
        /// Scheduler for this class's task continuations: the OpenWindows notification and the
        /// completion of each Begin/End wrapper.
        /// </summary>
        private readonly TaskScheduler _backgroundScheduler;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IRibbonWindowStatusService _ribbonWindowStatusService;
        /// <summary>
        /// Runs long requests as operations identified by OperationId; EndExitWorkspace reads the
        /// exit result back from it by that id.
        /// </summary>
        private readonly ICancellableOperationsPool _cancellableOperationsPool;
        private readonly IOpenWindowsRequestRegistrator _openWindowsRequestRegistrator;
        private readonly ISecondaryLoginStatusService _secondaryLoginStatusService;
        private readonly IWindowNavigationStatusService _windowNavigationStatusService;

        public WorkspaceService(IWorkspaceManager workspaceManager, IRemoteViewsController remoteViewsController,
            ILayoutService layoutService, TaskScheduler backgroundScheduler, IWorkspaceClientService workspaceClientService,
            IRibbonWindowStatusService ribbonWindowStatusService, ICancellableOperationsPool cancellableOperationsPool,
            IOpenWindowsRequestRegistrator openWindowsRequestRegistrator, ISecondaryLoginStatusService secondaryLoginStatusService,
            IWindowNavigationStatusService windowNavigationStatusService)
        {
            Guard.ArgumentIsNotNull(workspaceManager, nameof(workspaceManager));
            Guard.ArgumentIsNotNull(remoteViewsController, nameof(remoteViewsController));
            Guard.ArgumentIsNotNull(layoutService, nameof(layoutService));
            Guard.ArgumentIsNotNull(backgroundScheduler, nameof(backgroundScheduler));
            Guard.ArgumentIsNotNull(workspaceClientService, nameof(workspaceClientService));
            Guard.ArgumentIsNotNull(openWindowsRequestRegistrator, nameof(openWindowsRequestRegistrator));
            Guard.ArgumentIsNotNull(secondaryLoginStatusService, nameof(secondaryLoginStatusService));
            Guard.ArgumentIsNotNull(windowNavigationStatusService, nameof(windowNavigationStatusService));

            _workspaceManager = workspaceManager;
            _remoteViewsController = remoteViewsController;
            _layoutService = layoutService;
            _backgroundScheduler = backgroundScheduler;
            _workspaceClientService = workspaceClientService;
            _ribbonWindowStatusService = ribbonWindowStatusService;
            _cancellableOperationsPool = cancellableOperationsPool;
            _openWindowsRequestRegistrator = openWindowsRequestRegistrator;
            _secondaryLoginStatusService = secondaryLoginStatusService;
            _windowNavigationStatusService = windowNavigationStatusService;
        }


        /// <summary>
        /// Returns the titles registered for the request straight away, before any window is open.
        /// The opening itself runs as a pooled operation, and its result reaches the client only
        /// through WindowsReady.
        /// </summary>
        public IDictionary<UiKey, WindowTitles> OpenWindows(OpenWindowsRequest openWindowsRequest)
        {
            Guard.ArgumentIsNotNull(openWindowsRequest, nameof(openWindowsRequest));

            var registeredTitles = _openWindowsRequestRegistrator.RegisterWindowTitles(openWindowsRequest);

            _cancellableOperationsPool.CreateCancellableOperation((opId, ct) =>
            {
                return _workspaceManager.OpenWindows(openWindowsRequest)
                    .ContinueWith(openWorkspaceTask =>
                    {
                        // This continuation runs on the background scheduler once the manager's
                        // task ends; the ready windows taken from its Result are pushed to the
                        // client.
                        WindowReadyDto[] readyWindows = openWorkspaceTask.Result;

                        _workspaceClientService.WindowsReady(readyWindows);
                    }, _backgroundScheduler);
            }, nameof(OpenWindows));

            return registeredTitles;
        }

        /// <summary>
        /// Opening starts at once. WCF later hands the returned IAsyncResult to EndOpenNewTabAsync,
        /// where the OpenNewAreaResponse is taken from the finished task.
        /// </summary>
        public IAsyncResult BeginOpenNewTabAsync(TabDto tabDto, UiKey nextTo, AppInfo appInfo, AsyncCallback callback, object asyncState)
        {
            return _workspaceManager
                .OpenNewTab(tabDto, nextTo, appInfo)
                .ToApm(callback, asyncState, _backgroundScheduler);
        }

        /// <summary>
        /// Unwraps the response from the task started in BeginOpenNewTabAsync, passing the logger
        /// and this message for reporting a failure.
        /// </summary>
        public OpenNewAreaResponse EndOpenNewTabAsync(IAsyncResult completedTask)
        {
            return TaskHelper.EndAsyncResultTask<OpenNewAreaResponse>(completedTask, Logger, "Error while opening new tab");
        }

        /// <summary>
        /// Same Begin/End shape as opening a tab, and it yields the same response type.
        /// </summary>
        public IAsyncResult BeginOpenNewAreaAsync(OpenNewAreaRequest request, AsyncCallback callback, object asyncState)
        {
            return _workspaceManager
                .OpenNewArea(request)
                .ToApm(callback, asyncState, _backgroundScheduler);
        }

        public OpenNewAreaResponse EndOpenNewAreaAsync(IAsyncResult completedTask)
        {
            return TaskHelper.EndAsyncResultTask<OpenNewAreaResponse>(completedTask, Logger, "Error while opening new area");
        }

        /// <summary>
        /// The dump task yields the layout data of the windows, which EndDumpAsync returns as an
        /// array.
        /// </summary>
        public IAsyncResult BeginDumpAsync(AsyncCallback callback, object asyncState)
        {
            return _workspaceManager
                .Dump()
                .ToApm(callback, asyncState, _backgroundScheduler);
        }

        public WindowLayoutData[] EndDumpAsync(IAsyncResult result)
        {
            return TaskHelper.EndAsyncResultTask<WindowLayoutData[]>(result, Logger, "Error while getting dump");
        }

        /// <summary>
        /// Starts the exit, with its confirmation, as a pooled operation and returns only its id.
        /// The boolean outcome is fetched later by passing that id to EndExitWorkspace.
        /// </summary>
        public OperationId RequestExitWorkspace(bool requestShutdown)
        {
            OperationId operationId = _cancellableOperationsPool.CreateCancellableOperation((id, ct) =>
            {
                return _workspaceManager.ExitWorkspaceWithConfirmation(requestShutdown);
            }, "Exit workspace", id =>
            {
                // Runs with the operation's id when the pool completes it, telling the client that
                // it can now call EndExitWorkspace.
                Logger.InfoFormat("Calling workspace exit operation finished, operation id: {0}", id);
                _workspaceClientService.OperationFinished(id);
            });

            Logger.InfoFormat("Workspace Exit operation requested and operation id is: {0}", operationId);

            return operationId;
        }

        /// <summary>
        /// Reads the boolean result of the pooled exit operation by id; the message is the error
        /// text used if getting the result fails.
        /// </summary>
        public bool EndExitWorkspace(OperationId operationId)
        {
            Logger.InfoFormat("Getting workspace exit operation result. Exit operation id:{0}", operationId);

            return _cancellableOperationsPool.GetResultOfOperation<bool>(operationId, "Error while getting result of exit workspace operation");
        }

        /// <summary>
        /// Unlike exit, no completion callback is given here, so the client gets no
        /// OperationFinished notice for close.
        /// </summary>
        public OperationId RequestCloseWorkspace()
        {
            return _cancellableOperationsPool.CreateCancellableOperation((id, ct) =>
            {
                return _workspaceManager.CloseWorkspace();
            }, "RequestCloseWorkspace");
        }

        /// <summary>
        /// Delegates to the parameterless overload.
        /// </summary>
        public OperationId RequestSaveWorkspace(UiKey workspaceId)
        {
            return RequestSaveWorkspace();
        }

        public OperationId RequestSaveWorkspace()
        {
            return _cancellableOperationsPool.CreateCancellableOperation((id, ct) =>
            {
                return _workspaceManager.SaveWorkspace();
            }, "RequestSaveWorkspace");
        }

        /// <summary>
        /// Activation goes to the remote views controller and deletion to the layout service, while
        /// closing, saving, sharing and renaming go to the workspace manager.
        /// </summary>
        public void ActivateWindow(UiKey windowId)
        {
            _remoteViewsController.ActivateWindow(windowId);
        }

        public void DeleteWindow(UiKey windowId)
        {
            _layoutService.RemoveWindow(windowId);
        }

        public void ForceDeleteWindows(UiKey[] windowIds)
        {
            _workspaceManager.ForceDeleteWindows(windowIds);
        }

        public void CloseWindow(UiKey windowId, bool force)
        {
            _workspaceManager.CloseWindow(windowId, force);
        }

        public void CloseTab(UiKey areaId, bool force)
        {
            _workspaceManager.CloseTab(areaId, force);
        }

        public void CloseOtherTabs(UiKey areaId, bool force)
        {
            _workspaceManager.CloseOtherTabs(areaId, force);
        }

        /// <summary>
        /// The status setters only assign the value on the shared status service and return.
        /// </summary>
        public void SetRibbonWindowAvailabilityStatus(RibbonWindowAvailabilityStatus ribbonWindowAvailabilityStatus)
        {
            _ribbonWindowStatusService.Status = ribbonWindowAvailabilityStatus;
        }

        public void SetSecondaryLoginStatus(SecondaryLoginStatusDto secondaryLoginStatusDto)
        {
            _secondaryLoginStatusService.State = secondaryLoginStatusDto;
        }

        public void UpdatePinnedState(IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates)
        {
            _workspaceManager.UpdatePinnedState(updatedWindowsPinnedStates);
        }

        public void SaveWindow(UiKey windowId)
        {
            _workspaceManager.SaveWindow(windowId);
        }

        public void RegisterAreaAppType(UiKey areaId, AppInfo appInfo)
        {
            _workspaceManager.RegisterAreaAppType(areaId, appInfo);
        }

        public void SetRunningWindowsEnabledState(bool isEnabled)
        {
            _windowNavigationStatusService.IsEnabled = isEnabled;
        }

        /// <summary>
        /// renameSaved decides which manager call runs. Both tasks yield a string, which
        /// EndRenameWindowAsync returns.
        /// </summary>
        public IAsyncResult BeginRenameWindowAsync(UiKey windowId, bool renameSaved, AsyncCallback callback, object asyncState)
        {
            if (renameSaved)
            {
                return _workspaceManager.RenameSavedWindow(windowId).ToApm(callback, asyncState, _backgroundScheduler);
            }

            return _workspaceManager.RenameRunningWindow(windowId).ToApm(callback, asyncState, _backgroundScheduler);
        }

        public string EndRenameWindowAsync(IAsyncResult result)
        {
            return TaskHelper.EndAsyncResultTask<string>(result, Logger, "Error while renaming window");
        }

        public void ShareRunningWindow(UiKey windowId)
        {
            _workspaceManager.ShareWindow(windowId);
        }

        public void ShareSavedWindow(UiKey windowId, WindowLayoutData savedWindowLayout)
        {
            _workspaceManager.ShareSavedWindow(windowId, savedWindowLayout);
        }

        public void UpdateLayouts(IDictionary<UiKey, string> layouts)
        {
            _workspaceManager.UpdateLayouts(layouts);
        }

        public void SetCurrentLayout(UiKey id, string name)
        {
            _workspaceManager.SetCurrentLayout(id, name);
        }

        /// <summary>
        /// The layout request methods pass null as the manager's second argument and return nothing
        /// to the client.
        /// </summary>
        public void RequestLayoutRename(UiKey id)
        {
            _workspaceManager.RequestLayoutRename(id, null);
        }

        public void RequestLayoutSwitch(UiKey id)
        {
            // An empty key is passed on as null, so the manager receives no target id rather than
            // an empty one.
            UiKey? targetLayoutId = id.IsEmpty ? null : id;

            _workspaceManager.RequestLayoutSwitch(targetLayoutId, null);
        }

        public void RequestLayoutDelete(UiKey id)
        {
            // The returned task is not waited on here; LogAndIgnoreExceptions is given the logger
            // and a message for any failure.
            _workspaceManager
                .RequestLayoutDelete(id, null)
                .LogAndIgnoreExceptions(Logger, "Failed to handle layout delete request");
        }

        public void RequestLayoutSaveAs(UiKey id)
        {
            _workspaceManager.RequestLayoutSaveAs(id, null);
        }

        public void RequestSavedLayoutSharing(UiKey id, WindowLayoutData[] layoutWindows)
        {
            _workspaceManager.ShareSavedLayout(id, layoutWindows);
        }

        public void RequestRunningLayoutSharing()
        {
            _workspaceManager.ShareRunningLayout(null);
        }

        public void RequestLayoutReload()
        {
            _workspaceManager.ReloadLayout();
        }

        public void CancelOperation(OperationId operationId)
        {
        }
    }
}
