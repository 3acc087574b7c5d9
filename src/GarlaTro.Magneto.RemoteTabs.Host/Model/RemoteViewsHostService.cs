/*
 * Exposes the remote views host as a WCF service and hands each incoming call to the injected
 * IRemoteViewsController, which holds the actual view state. The service is a single shared
 * instance that may run calls concurrently on WCF threads without marshalling to any UI
 * synchronization context, so thread affinity is the controller's concern. Most operations pass
 * their arguments straight through. The containing-window size query is the one asynchronous
 * operation: it turns the controller's task into a Begin/End pair so WCF can complete the call
 * without blocking a thread.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    using System.ServiceModel;
    using BrariVan.Common;
    using BrariVan.Shell.Contracts;
    using BrariVan.Shell.Contracts.Modularity;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using Common.Logging;
    using BrariVan.Common.Extensions;
    using global::GarlaTro.Magneto.RemoteTabs.Contracts;
    using global::GarlaTro.UI.Contracts.Modularity.ComponentParts;
    using global::GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
    using global::GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

    /// <summary>
    /// One instance serves every client; Multiple concurrency lets calls overlap on this object,
    /// UseSynchronizationContext = false keeps WCF from posting calls to the thread that opened the
    /// host, and exception details are returned to callers inside faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    internal sealed class RemoteViewsHostService : IRemoteViewsHostService
    {
        /// <summary>
        /// Static logger shared by all calls, used here only to report outcomes of the asynchronous
        /// size query.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewsHostService>();
        /// <summary>
        /// The single collaborator every operation forwards to; it is the only state that calls
        /// share through this service.
        /// </summary>
        private readonly IRemoteViewsController _remoteViewsController;
        /// <summary>
        /// Scheduler handed to ToApm when the controller's task is adapted to the Begin/End
        /// pattern.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        /// <summary>
        /// The controller is required; the scheduler is stored as given and is only used by
        /// BeginGetContainingWindowSize.
        /// </summary>
        public RemoteViewsHostService(IRemoteViewsController remoteViewsController, TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(remoteViewsController, "remoteViewsController");
            _remoteViewsController = remoteViewsController;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        /// <summary>
        /// Registration of a new remote view is handled by the controller's Produce method.
        /// </summary>
        public void Register(RemoteViewRegistrationRequest request)
        {
            _remoteViewsController.Produce(request);
        }

        public bool Hide(UiKey remoteViewId)
        {
            return _remoteViewsController.Hide(remoteViewId);
        }

        public bool Show(UiKey remoteViewId, Rect windowRect)
        {
            return _remoteViewsController.Show(remoteViewId);
        }

        public void SetTitle(string title, UiKey remoteViewId)
        {
            _remoteViewsController.SetTitle(title, remoteViewId);
        }

        public void ChangeClientMenuVisibility(bool visible, UiKey remoteViewId)
        {
            _remoteViewsController.ChangeClientMenuVisibility(visible, remoteViewId);
        }

        public void SetViewButtons(ViewButtons viewButtons, UiKey remoteViewId)
        {
            _remoteViewsController.SetViewButtons(viewButtons, remoteViewId);
        }

        public void SetCanBeClosed(bool canBeClosed, UiKey remoteViewId)
        {
            _remoteViewsController.SetCanBeClosed(canBeClosed, remoteViewId);
        }

        /// <summary>
        /// Takes a client id rather than a view id and closes through CloseClient, so it acts on
        /// the whole client rather than on one view.
        /// </summary>
        public void Close(UiKey clientId)
        {
            _remoteViewsController.CloseClient(clientId);
        }

        public void SetSizingMode(SizingMode sizingMode, UiKey remoteViewId)
        {
            _remoteViewsController.SetSizingMode(sizingMode, remoteViewId);
        }

        public void SetIsSizeControlled(bool isSizeControlled, UiKey remoteViewId)
        {
            _remoteViewsController.SetIsSizeControlled(isSizeControlled, remoteViewId);
        }

        public void SetSizeToContent(SizeToContent sizeToContent, UiKey remoteViewId)
        {
            _remoteViewsController.SetSizeToContent(sizeToContent, remoteViewId);
        }

        public void SetMinSize(Size size, UiKey remoteViewId)
        {
            _remoteViewsController.SetMinSize(size, remoteViewId);
        }

        public void SetMaxSize(Size size, UiKey remoteViewId)
        {
            _remoteViewsController.SetMaxSize(size, remoteViewId);
        }

        public void SetSize(Size size, UiKey remoteViewId)
        {
            _remoteViewsController.SetSize(size, remoteViewId);
        }

        public bool Activate(UiKey remoteViewId)
        {
            return _remoteViewsController.Activate(remoteViewId);
        }

        public bool BringToFront(UiKey remoteViewId)
        {
            return _remoteViewsController.BringToFront(remoteViewId);
        }

        public bool ShowInactive(UiKey remoteViewId)
        {
            return _remoteViewsController.ShowInactive(remoteViewId);
        }

        /// <summary>
        /// Older contract operation: it always reports that content serialization is supported by
        /// passing true.
        /// </summary>
        public void AssocatedWithTab(UiKey remoteViewId, UiKey remoteContentId, UiKey remoteContentFactoryKey, UiKey familyKey)
        {
            _remoteViewsController.AssocatedWithTab(remoteViewId, remoteContentId, remoteContentFactoryKey, familyKey, true);
        }

        /// <summary>
        /// Same association as AssocatedWithTab, but the caller states whether the content can be
        /// serialized.
        /// </summary>
        public void AssocatedWithTab2(
            UiKey remoteViewId, UiKey remoteContentId, UiKey remoteContentFactoryKey, UiKey familyKey, bool isContentSerializationSupported)
        {
            _remoteViewsController.AssocatedWithTab(remoteViewId, remoteContentId, remoteContentFactoryKey, familyKey, isContentSerializationSupported);
        }

        public void SetIcon(UiKey remoteViewId, byte[] iconBytes)
        {
            _remoteViewsController.SetIcon(remoteViewId, iconBytes);
        }

        /// <summary>
        /// The native window handle comes back from the controller unchanged.
        /// </summary>
        public IntPtr GetHwnd(UiKey remoteViewId)
        {
            return _remoteViewsController.GetHwnd(remoteViewId);
        }

        public void SetLayoutSize(UiKey remoteViewId, Size size)
        {
            _remoteViewsController.SetLayoutSize(remoteViewId, size);
        }

        public void StartAttractingAttention(UiKey remoteViewId)
        {
            _remoteViewsController.StartAttractingAttention(remoteViewId);
        }

        public void StopAttractingAttention(UiKey remoteViewId)
        {
            _remoteViewsController.StopAttractingAttention(remoteViewId);
        }

        public void SetContentSize(UiKey remoteViewId, Size desiredContentSize)
        {
            _remoteViewsController.SetContentSize(remoteViewId, desiredContentSize);
        }

        public void SetFlashingOptions(UiKey remoteViewId, FlashingDescriptor flashingDescriptor)
        {
            _remoteViewsController.SetFlashingOptions(remoteViewId, flashingDescriptor);
        }
        
        public void SetWindowState(UiKey remoteViewId, WindowState windowState)
        {
            _remoteViewsController.SetWindowState(remoteViewId, windowState);
        }

        public void OnClicked(UiKey remoteViewId)
        {
            _remoteViewsController.OnClicked(remoteViewId);
        }

        public void CloseArea(UiKey remoteViewId)
        {
            _remoteViewsController.CloseArea(remoteViewId);
        }

        public void ActivateWindow(UiKey windowId)
        {
            _remoteViewsController.ActivateWindow(windowId);
        }

        public void SaveAndCloseWindow(UiKey setId)
        {
            _remoteViewsController.SaveAndCloseWindow(setId);
        }

        public void RemoveWindow(UiKey remoteViewId)
        {
            _remoteViewsController.RemoveWindow(remoteViewId);
        }

        /// <summary>
        /// Closing a window has exactly the same effect as RemoveWindow.
        /// </summary>
        public void CloseWindow(UiKey remoteViewId)
        {
            RemoveWindow(remoteViewId);
        }

        public void SaveAndCloseWorkspace(UiKey workspaceId)
        {
            _remoteViewsController.SaveAndCloseWorkspace();
        }

        public void CloseWorkspaceWithoutSaving(UiKey workspaceId)
        {
            _remoteViewsController.CloseWorkspaceWithoutSaving();
        }

        public void SaveWorkspace(UiKey workspaceId)
        {
            _remoteViewsController.SaveWorkspace();
        }

        /// <summary>
        /// Only the set id reaches the controller, which runs its confirmation flow for exiting.
        /// </summary>
        public void ConfirmWorkspaceExit(UiKey workspaceId, UiKey setId)
        {
            _remoteViewsController.ExitWorkspaceWithConfirmation(setId);
        }

        /// <summary>
        /// Begin half of the asynchronous operation: the controller's task starts here and ToApm
        /// wraps it with the WCF callback and state, so WCF calls EndGetContainingWindowSize once
        /// the task finishes.
        /// </summary>
        public IAsyncResult BeginGetContainingWindowSize(UiKey remoteViewId, AsyncCallback callback, object asyncState)
        {
            Task<Size?> task = _remoteViewsController.GetContainingWindowSize(remoteViewId);
            return task.ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        /// <summary>
        /// End half: the cast requires that the IAsyncResult WCF passes back is the
        /// Task&lt;Size?&gt; created in BeginGetContainingWindowSize, otherwise it throws
        /// InvalidCastException.
        /// </summary>
        public Size? EndGetContainingWindowSize(IAsyncResult completedTask)
        {
            try
            {
                Task<Size?> task = (Task<Size?>)completedTask;
                // Reading Result rethrows a faulted task as an AggregateException, which the catch
                // below logs.
                var taskResult = task.Result;
                // A null size is only logged; it is still returned to the caller as null.
                if (!taskResult.HasValue)
                {
                    Logger.Warn("Size result is empty");
                }

                return taskResult;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown with its stack intact, so WCF turns it into a
                // fault that carries the exception details to the client.
                Logger.ErrorFormat("Error while getting size of containing window", ex);
                throw;
            }
        }

        public void ChangeAutoSaveState(UiKey workspaceId)
        {
        }

        public void ClosingActionPerformed(UiKey remoteViewId)
        {
            _remoteViewsController.ClosingActionPerformed(remoteViewId);
        }

        /// <summary>
        /// The badge object is handed to the controller as received.
        /// </summary>
        public void SetTabBadge(UiKey remoteViewId, ITabBadge badge)
        {
            _remoteViewsController.SetTabBadge(remoteViewId, badge);
        }
        /// <summary>
        /// Reports whether the controller considers the view topmost.
        /// </summary>
        public bool GetIsTopmost(UiKey remoteViewId)
        {
            return _remoteViewsController.GetIsTopmost(remoteViewId);
        }

        /// <summary>
        /// The status colour goes to the controller for the given view.
        /// </summary>
        public void SetTabStatusColor(UiKey remoteViewId, TabStatusColor tabStatusColor)
        {
            _remoteViewsController.SetTabStatusColor(remoteViewId, tabStatusColor);
        }
    }
}
