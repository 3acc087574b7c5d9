/*
 * Mirrors a tab hosted in this process to a view running behind IRemoteClientServiceFacade, and
 * exposes that tab to the remote side through IRemoteViewController. Calls from the remote side
 * are applied to the controllers in _controllerSet. Local events, such as activation, selection,
 * title override, single-component state, closing, and the overlay window's location, size and
 * state, are pushed back through the facade, mostly on background schedulers. UI-bound work goes
 * through RunOnUiThread, which blocks the caller on _uiTaskFactory. The constructor subscribes and
 * sends the initial state, InitializeHwndOverlay must run before any overlay exists, and Dispose
 * or the application's shutdown event tear the subscriptions down.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Threading;
using BrariVan.Controls;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.View;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Holds one remote tab's state: cached icon bytes and window state for the remote side to
    /// query, skip counters for size updates, and the overlay window whose geometry is streamed to
    /// the remote view.
    /// </summary>
    internal class RemoteViewController : IRemoteViewController, IDisposable
    {
        /// <summary>
        /// Sampling window for overlay location and size events. At most one value per 0.2 seconds
        /// reaches the facade for each stream.
        /// </summary>
        private static readonly TimeSpan LocationAndSizeChangedThrottle = TimeSpan.FromSeconds(0.2);
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewController>();

        /// <summary>
        /// Consulted only in Show, where entering it decides whether the window strategy's
        /// FamilyKey is assigned.
        /// </summary>
        private readonly Latch _showLatch = new Latch();

        private readonly IRemoteMenuViewVm _remoteMenuVm;
        private readonly IRemoteViewControllerSet _controllerSet;
        private readonly IRemoteClientServiceFacade _remoteClientServiceFacade;
        private readonly IVisualUtilities _visualUtilities;
        private readonly IWindowsApi _winApi;
        private readonly TaskFactory _uiTaskFactory;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IOverlayWindowBehaviorStrategySelector _overlayWindowBehaviorStrategySelector;
        private readonly ITabCloseUserRequestSink _tabCloseUserRequestSink;
        private readonly IScheduler _backgroundScheduler;
        /// <summary>
        /// Activation and selection changes are handed to these TaskContinuation instances, each
        /// built on the background task scheduler, instead of calling the facade on the event's
        /// thread.
        /// </summary>
        private readonly TaskContinuation _changeIsActiveQueue;
        private readonly TaskContinuation _changeIsSelectedQueue;

        private readonly IApplicationProxy _applicationProxy;
        private readonly IDisposable _focusHandlerRegistrationDisposable;

        /// <summary>
        /// Separate lock objects, so icon, overlay creation, window state and skip counters are
        /// guarded independently and never block one another.
        /// </summary>
        private readonly object _iconAccess = new object();
        private readonly object _windowAccess = new object();
        private readonly object _windowStateAccess = new object();
        private readonly object _skipSizeAccess = new object();

        /// <summary>
        /// Created lazily by ChangeOverlayWindowParent for the first window from the window feed.
        /// It stays null before InitializeHwndOverlay and again after InitializeShutdown.
        /// </summary>
        private HwndOverlayWindow _hwndOverlay;

        /// <summary>
        /// Last PNG bytes passed to SetIcon, returned as the same array reference by
        /// GetLastIconBytes.
        /// </summary>
        private volatile byte[] _lastIconBytes;
        private volatile WindowState _lastWindowState;
        /// <summary>
        /// Set by the ClosingController's destroy callback and by Dispose. Once set, Close disposes
        /// instead of asking the closing controller.
        /// </summary>
        private volatile bool _isDestroyed;

        private IDisposable _windowFeedDisposable;
        private IDisposable _windowFeedSubscriptionDisposable;
        private IDisposable _aggregatedLocationChangedSubscription;
        private IDisposable _aggregatedSizeChangedSubscription;
        /// <summary>
        /// Becomes true in OnWindowContentRendered, after which Show no longer hooks
        /// ContentRendered or calls Attach again.
        /// </summary>
        private bool _isAttached;

        /// <summary>
        /// Each counter holds how many upcoming SetSize, SetMinSize or SetMaxSize calls are
        /// ignored. SkipSizeParametersOnce sets all three to 2, and each skipped call decrements
        /// its own counter under _skipSizeAccess.
        /// </summary>
        private int _skipWidthAndHeightChangesOnce;
        private int _skipWidthAndHeightMinSizeChangesOnce;
        private int _skipWidthAndHeightMaxSizeChangesOnce;

        /// <summary>
        /// Lets one UI-thread call return the overlay together with the window's position and size
        /// at creation time. If the dispatcher is shutting down, RunOnUiThread returns the default
        /// value, whose OverlayWindow is null.
        /// </summary>
        private struct HwndOverlayCreationResult
        {
            public HwndOverlayWindow OverlayWindow { get; set; }
            public Point Location { get; set; }
            public Size Size { get; set; }
        }

        public RemoteViewController(
            IRemoteViewControllerSet controllerSet,
            UiKey requestRemoteContentContainerKey,
            IntPtr? remoteViewHandle,
            int menuVersion,
            IRemoteClientServiceFacade remoteClientServiceFacade,
            IChannelOperationProvider<INativeHandleContractService> remoteMenuViewChannelOperationProvider,
            IRemoteMenuFactory remoteMenuFactory,
            IRemoteViewFocusHandler remoteViewFocusHandler,
            IApplicationProxy applicationProxy,
            IVisualUtilities visualUtilities,
            IWindowsApi winApi,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            IOverlayWindowBehaviorStrategySelector overlayWindowBehaviorStrategySelector,
            ITabCloseUserRequestSink tabCloseUserRequestSink,
            IScheduler backgroundScheduler)
        {
            Guard.ArgumentIsNotNull(controllerSet, nameof(controllerSet));
            Guard.ArgumentIsNotNull(remoteClientServiceFacade, nameof(remoteClientServiceFacade));
            Guard.ArgumentIsNotNull(remoteMenuFactory, nameof(remoteMenuFactory));
            Guard.ArgumentIsNotNull(applicationProxy, nameof(applicationProxy));
            Guard.ArgumentIsNotNull(winApi, nameof(winApi));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(remoteViewFocusHandler, nameof(remoteViewFocusHandler));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            Guard.ArgumentIsNotNull(overlayWindowBehaviorStrategySelector, nameof(overlayWindowBehaviorStrategySelector));
            Guard.ArgumentIsNotNull(tabCloseUserRequestSink, nameof(tabCloseUserRequestSink));
            Guard.ArgumentIsNotNull(backgroundScheduler, nameof(backgroundScheduler));

            _applicationProxy = applicationProxy;
            _controllerSet = controllerSet;
            _remoteClientServiceFacade = remoteClientServiceFacade;
            _visualUtilities = visualUtilities;
            _winApi = winApi;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _overlayWindowBehaviorStrategySelector = overlayWindowBehaviorStrategySelector;
            _tabCloseUserRequestSink = tabCloseUserRequestSink;
            _backgroundScheduler = backgroundScheduler;

            // Without a menu channel provider no menu view model exists, and SetMenuVisibility,
            // InitializeMenu and Dispose all skip the menu.
            if (remoteMenuViewChannelOperationProvider != null)
            {
                _remoteMenuVm = remoteMenuFactory.Create(
                    remoteMenuViewChannelOperationProvider,
                    menuVersion);
            }

            _changeIsActiveQueue = new TaskContinuation(_backgroundTaskScheduler);
            _changeIsSelectedQueue = new TaskContinuation(_backgroundTaskScheduler);

            this.RemoteContentContainerKey = requestRemoteContentContainerKey;

            this._applicationProxy.ShutdownRequested += this.InitializeShutdown;

            // Pushes the current IsActive to the remote side before the handler is subscribed. The
            // old value in the event args is a placeholder, because the handler ignores the args
            // and reads the controller when it runs.
            this.HandleIsActiveChanged(this._controllerSet.ActivationController, new PropertyChangedEventArgs<bool>(false, this._controllerSet.ActivationController.IsActive));

            IWindow window = this._controllerSet.ResolveWindow();
            // Reads the state on the UI thread and blocks until it arrives. If dispatcher shutdown
            // has started, the result is default(WindowState), which is Normal.
            this._lastWindowState = this.RunOnUiThread(() => window.WindowState);

            // Subscriptions are attached after the activation snapshot and before the title,
            // single-component and selection snapshots. A change raised in between may therefore
            // be sent twice, but it is never lost.
            SubscribeControllerSet();

            // Sends the current title-override and single-component flags directly. Unlike
            // activation and selection, these run synchronously and a facade exception propagates
            // out of the constructor.
            OnTitleOverrideChanged(this._controllerSet.TitleOverrideController, EventArgs.Empty);
            OnIsSingleComponentChanged(this._controllerSet.ContainerStateController, EventArgs.Empty);

            this.HandleIsSelectedChanged(this._controllerSet.SelectionController, new PropertyChangedEventArgs<bool>(false, this._controllerSet.SelectionController.IsSelected));

            // Uses the handle passed in when present; otherwise the focus handler registers the
            // handle reported by the remote facade.
            IntPtr resolvedRemoteViewHandle = remoteViewHandle.GetValueOrDefault(this.GetRemoteViewHandle());

            this._focusHandlerRegistrationDisposable = remoteViewFocusHandler
                .Register(resolvedRemoteViewHandle, this);

            // Runs when the tab is destroyed. The flag check skips sending CloseRequest if Dispose
            // or an earlier callback already set _isDestroyed, and a failure is only logged so
            // destruction continues.
            this._controllerSet.ClosingController.WhenDestroyed(_ =>
            {
                if (!this._isDestroyed)
                {
                    this._isDestroyed = true;

                    try
                    {
                        this._remoteClientServiceFacade.CloseRequest();
                    }
                    catch (Exception exception)
                    {
                        Logger.Warn("Exception on destroying", exception);
                    }
                }
            });
        }

        /// <summary>
        /// Region of the hosting UI component, read live from the controller set on each access.
        /// </summary>
        public UiKey RegionKey => this._controllerSet.UiComponent.RegionKey;

        /// <summary>
        /// ContentKey provided in AddTabInfo upon component adding
        /// It is used in some scenarios to find appropriate Region on the Host's side where it should be created
        /// </summary>
        public UiKey RemoteContentContainerKey { get; private set; }

        /// <summary>
        /// Key from IUiComponentFactoryRegistry which will be used for creating the component
        /// It may come from AddTab, from some other region, or from FallbackFactory depending on the scenario.
        /// </summary>
        public UiKey RemoteContentKey { get; set; }

        /// <summary>
        /// Plain storage. This class never reads RemoteContentFactoryKey; RemoteContentFamilyKey is
        /// read only by Show for desktop windows.
        /// </summary>
        public UiKey RemoteContentFactoryKey { get; set; }
        public UiKey RemoteContentFamilyKey { get; set; }

        /// <summary>
        /// Forwards directly to the content serialization part and holds no state of its own.
        /// </summary>
        public bool IsContentSerializationSupported
        {
            set => this._controllerSet.ContentSerializationPart.IsContentSerializationSupported = value;
            get => this._controllerSet.ContentSerializationPart.IsContentSerializationSupported;
        }

        public bool Show()
        {
            // The && ordering means TryEnter is evaluated on every Show, and the region check runs
            // only when it succeeds. The family key is therefore assigned only for tabs in the
            // desktop region.
            if (this._showLatch.TryEnter() && this._controllerSet.ComponentMetadata.RegionKey == DesktopRegionBuilder.Key)
            {
                this._controllerSet.ResolveWindowStrategyControllerPart()
                    .FamilyKey = this.RemoteContentFamilyKey;
            }

            // Until the window has rendered content, Attach is deferred. An already rendered
            // window is attached immediately, otherwise the handler waits for ContentRendered, all
            // inside a blocking UI-thread call.
            if (!this._isAttached)
            {
                RunOnUiThread(() =>
                {
                    IWindow window = this._controllerSet.ResolveWindow();
                    if (window.IsContentRendered)
                    {
                        this.OnWindowContentRendered(window, EventArgs.Empty);
                    }
                    else
                    {
                        window.ContentRendered += this.OnWindowContentRendered;
                    }

                });
            }

            this._controllerSet.VisibilityController.Show();

            // Reports the visibility after the Show request rather than assuming it succeeded.
            return this._controllerSet.VisibilityController.IsVisible;
        }

        private void OnWindowContentRendered(object sender, EventArgs e)
        {
            ((IWindow) sender).ContentRendered -= this.OnWindowContentRendered;
            this._isAttached = true;
            try
            {
                // A failed Attach is logged and swallowed, but _isAttached is already true, so
                // Show will not retry.
                this._remoteClientServiceFacade.Attach();
            }
            catch (Exception exception)
            {
                Logger.Error($"Failed to attach remotely", exception);
            }
        }

        public bool Hide()
        {
            this._controllerSet.VisibilityController.Hide();

            // True when the view ended up hidden.
            return !this._controllerSet.VisibilityController.IsVisible;
        }

        public string GetTitle()
        {
            return this._controllerSet.TitleController.Title;
        }

        public void SetTitle(string title)
        {
            this._controllerSet.TitleController.Title = title;
        }

        public void SetMenuVisibility(bool value)
        {
            if (this._remoteMenuVm != null)
            {
                this._remoteMenuVm.IsVisible = value;
            }
        }

        public void SetViewButtons(ViewButtons viewButtons)
        {
            this._controllerSet.ViewButtonsController.ViewButtons = viewButtons;
        }

        public void SetCanBeClosed(bool canBeClosed)
        {
            // Blocks the calling thread until the closing controller has applied the flag.
            this._controllerSet.ClosingController.SetCanBeClosedAsync(canBeClosed).Wait();
        }

        public bool Close()
        {
            // The Closing handler cancels every local close and forwards it to the remote side. It
            // must be detached first, or this close would cancel itself.
            UnSubscribeClosingController();
            
            if (!this._isDestroyed)
            {
                bool result = this._controllerSet.ClosingController.Close();
                if (!result)
                {
                    // When the local close was refused, the handlers are restored so later user
                    // closes still reach the remote side.
                    SubscribeClosingController();
                }

                return result;
            }
            else
            {
                // After destruction there is nothing left to close locally, so the controller just
                // releases its own resources and reports success.
                Dispose();
                return true;
            }
        }

        public void SetIsSizeControlled(bool isSizeControlled)
        {
            this._controllerSet.ResizeController.IsSizeControlled = isSizeControlled;
        }

        public void SetSizeToContent(SizeToContent sizeToContent)
        {
            this._controllerSet.ResizeController.SizeToContent = sizeToContent;
        }

        public void SetSizingMode(SizingMode sizingMode)
        {
            this._controllerSet.ResizeController.SizingMode = sizingMode;
        }

        public void SetMinSize(Size size)
        {
            lock (this._skipSizeAccess)
            {
                // Example: after SkipSizeParametersOnce, the first call logs "skip times left: 2"
                // and leaves 1, the second logs 1 and leaves 0, and the third call is applied.
                // Only the check and decrement are locked, not the assignments below.
                if (this._skipWidthAndHeightMinSizeChangesOnce > 0)
                {
                    Logger.WarnFormat("Skipping MinSize changed to: {0}, skip times left: {1}", size, this._skipWidthAndHeightMinSizeChangesOnce);
                    --this._skipWidthAndHeightMinSizeChangesOnce;
                    return;
                }
            }

            this._controllerSet.SizeController.MinWidth = size.Width;
            this._controllerSet.SizeController.MinHeight = size.Height;
        }

        public void SetMaxSize(Size size)
        {
            lock (this._skipSizeAccess)
            {
                if (this._skipWidthAndHeightMaxSizeChangesOnce > 0)
                {
                    Logger.WarnFormat("Skipping MaxSize changed to: {0}, skip times left: {1}", size, this._skipWidthAndHeightMaxSizeChangesOnce);
                    --this._skipWidthAndHeightMaxSizeChangesOnce;
                    return;
                }
            }

            this._controllerSet.SizeController.MaxWidth = size.Width;
            this._controllerSet.SizeController.MaxHeight = size.Height;
        }

        public void SetSize(Size size)
        {
            lock (this._skipSizeAccess)
            {
                if (this._skipWidthAndHeightChangesOnce > 0)
                {
                    Logger.WarnFormat("Skipping Size changed to: {0}, skip times left: {1}", size, this._skipWidthAndHeightChangesOnce);
                    --this._skipWidthAndHeightChangesOnce;
                    return;
                }
            }

            this._controllerSet.SizeController.Width = size.Width;
            this._controllerSet.SizeController.Height = size.Height;
        }

        public bool Activate()
        {
            this._controllerSet.ActivationController.Activate();

            return this._controllerSet.ActivationController.IsActive;
        }

        public bool BringToFront()
        {
            return this._controllerSet.ActivationController.BringToFront();
        }

        public bool ShowInactive()
        {
            return this._controllerSet.ActivationController.ShowInactive();
        }

        public void SetIcon(byte[] iconBytes)
        {
            // The controller receives the decoded image before the raw bytes are cached, so
            // GetLastIconBytes may briefly return the previous bytes.
            ImageSource icon = this._visualUtilities.GetImageFromPngBytesSafe(iconBytes);

            this._controllerSet.IconComponentPart.Icon = icon;

            lock (this._iconAccess)
            {
                this._lastIconBytes = iconBytes;
            }
        }

        public byte[] GetLastIconBytes()
        {
            lock (this._iconAccess)
            {
                return this._lastIconBytes;
            }
        }

        public WindowState GetLastWindowState()
        {
            lock (this._windowStateAccess)
            {
                return this._lastWindowState;
            }
        }

        public void InitializeHwndOverlay()
        {
            // Connect starts the window feed and Subscribe routes each window to
            // ChangeOverlayWindowParent. Both handles are kept so Dispose can stop them.
            this._windowFeedDisposable = this._controllerSet.WindowFeed.Connect();
            this._windowFeedSubscriptionDisposable = this._controllerSet.WindowFeed.Subscribe(this.ChangeOverlayWindowParent);
        }

        public IntPtr GetHwnd()
        {
            // Zero until the first window has created the overlay, and also after
            // InitializeShutdown clears it or once dispatcher shutdown has begun.
            return this.RunOnUiThread(() => this._hwndOverlay != null ? this._hwndOverlay.Handle : IntPtr.Zero);
        }

        public Task<SerializedRemoteAreaLayout> GetLayout()
        {
            return this._remoteClientServiceFacade.GetLayout();
        }

        public void Synchronize(WindowState lastWindowState)
        {
            // Runs on the background scheduler and returns at once. It records the state as the
            // last known one and resends it to the remote side.
            Task.Factory.StartNew(() => this.HandleWindowStateChanged(lastWindowState), CancellationToken.None, TaskCreationOptions.PreferFairness, this._backgroundTaskScheduler);
        }

        public void CloseWindow()
        {
            // Blocks until the window's Close call returns on the UI thread.
            this.RunOnUiThread(() => this.ControllerSet.ResolveWindow().Close());
        }

        public void SkipSizeParametersOnce()
        {
            lock (this._skipSizeAccess)
            {
                // Two calls of each size setter are ignored after this; see SetSize for how the
                // counters are consumed.
                int skipsCount = 2;
                this._skipWidthAndHeightChangesOnce = skipsCount;
                this._skipWidthAndHeightMinSizeChangesOnce = skipsCount;
                this._skipWidthAndHeightMaxSizeChangesOnce = skipsCount;
            }
        }

        public Task<Size?> GetContainingWindowSize()
        {
            // Not waited on here. The caller gets a task that completes on the UI thread with the
            // window's current Width and Height, never null.
            return this._uiTaskFactory.StartNew<Size?>(() =>
            {
                IWindow window = this._controllerSet.ResolveWindow();
                return new Size(window.Width, window.Height);
            });
        }

        public void PropagateAreaIdToClient(UiKey hostAreaId)
        {
            this._remoteClientServiceFacade.PropagateAreaIdToClient(hostAreaId);
        }

        public AreaBeforeCloseResult RaiseOnBeforeClose(UiKey areaId)
        {
            // A synchronous remote call. Its warning is paired with the local title and the given
            // area key.
            OnBeforeCloseWarningDto onBeforeCloseWarning = this._remoteClientServiceFacade.RaiseOnBeforeClose();

            AreaBeforeCloseResult areaResult = new AreaBeforeCloseResult(areaId)
            {
                OnBeforeCloseWarningDto = onBeforeCloseWarning,
                Title = this._controllerSet.TitleController.Title
            };

            return areaResult;
        }

        public void RaisePerformClosingAction()
        {
            this._remoteClientServiceFacade.RaisePerformClosingAction();
        }

        public void SetLayoutSize(Size size)
        {
            // The idea that LayoutSize is only suitable for auto sizing scenarios, while hosts are remote and created 
            // explicitly via factories
            if (!this._controllerSet.IsHostTabRestoredFromLayout)
            {
                this.SetSize(size);
            }
        }

        public void StartAttractingAttention()
        {
            // Flash request combining FlashAll with FlashTimer. StopAttractingAttention replaces
            // it with a FlashStop descriptor.
            this._controllerSet.VisualEffectsComponentController.FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashAll | FlashWindowOptions.FlashTimer, uint.MaxValue, 0u);
        }

        public void StopAttractingAttention()
        {
            this._controllerSet.VisualEffectsComponentController.FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashStop, uint.MaxValue, 0u);
        }

        public void SetContentSize(Size desiredContentSize)
        {
            this._controllerSet.ContentSizeController.SetContentSize(desiredContentSize);
        }

        public void SetFlashingOptions(FlashingDescriptor flashingDescriptor)
        {
            this._controllerSet.VisualEffectsComponentController.FlashingDescriptor = flashingDescriptor;
        }

        public void SetWindowState(WindowState windowState)
        {
            IWindow window = this._controllerSet.ResolveWindow();
            // The window is resolved on the caller's thread. The assignment is then queued to a
            // background task that marshals it onto the UI thread, so this method returns before
            // the state changes.
            Task.Factory.StartNew(() => this.RunOnUiThread(() => window.WindowState = windowState), CancellationToken.None, TaskCreationOptions.PreferFairness, this._backgroundTaskScheduler);
        }

        public IRemoteViewControllerSet ControllerSet => this._controllerSet;

        /// <summary>
        /// Menu must be initialized only after tab has its menu controller specified / menu part created
        /// Thus this separate method is used
        /// </summary>
        public void InitializeMenu()
        {
            if (this._remoteMenuVm != null)
            {
                // Wraps the menu view model as the tab's menu part. It does nothing when no menu
                // channel provider was given to the constructor.
                ContentComponentPart remoteMenuViewPart = new ContentComponentPart(this._remoteMenuVm);
                this._controllerSet.MenuController.MenuComponentPart = remoteMenuViewPart;
            }
        }

        public void Dispose()
        {
            // Set first, so a later Close goes straight to Dispose and the destroy callback no
            // longer sends CloseRequest.
            this._isDestroyed = true;

            // The window feed is stopped before the overlay is closed, so no new window can
            // recreate or re-parent it during teardown.
            this._windowFeedDisposable?.Dispose();
            this._windowFeedDisposable = null;

            this._windowFeedSubscriptionDisposable?.Dispose();
            this._windowFeedSubscriptionDisposable = null;

            RunOnUiThread(() =>
            {
                // _hwndOverlay is closed but not cleared, so UnSubscribeHwndOverlay below still
                // sees it and disposes its Rx subscriptions.
                this._hwndOverlay?.Close();
            });

            UnSubscribeControllerSet();

            // The remote view model is disposed only while it is still wrapped by the controller
            // set.
            if (!this._controllerSet.IsVmUnwrapped)
            {
                this._controllerSet.RemoteViewVm.Dispose();
            }

            this._remoteMenuVm?.Dispose();

            this._applicationProxy.ShutdownRequested -= this.InitializeShutdown;

            this._focusHandlerRegistrationDisposable.Dispose();
        }

        private void InitializeShutdown(object sender, EventArgs eventArgs)
        {
            // Runs on the application's shutdown event. It works directly instead of through
            // RunOnUiThread, which skips its work once dispatcher shutdown has started.
            UnSubscribeControllerSet();

            ShutdownRemoteView();

            // Cleared after closing, so GetHwnd returns zero and later overlay checks see no
            // overlay.
            if (this._hwndOverlay != null)
            {
                this._hwndOverlay.Close();
                this._hwndOverlay = null;
            }
        }

        private void ShutdownRemoteView()
        {
            // Never throws. Endpoint, timeout and other communication failures are expected when
            // the remote side is already gone and are logged at Info level; anything else is a
            // warning.
            try
            {
                this._remoteClientServiceFacade.Shutdown();
            }
            catch (EndpointNotFoundException ex)
            {
                Logger.Info("[W] HOST - EndpointException on Shutdown");
            }
            catch (TimeoutException ex)
            {
                Logger.Info("[W] HOST - TimeoutException on Shutdown");
            }
            catch (CommunicationException ex)
            {
                Logger.Info("[W] HOST - CommunicationException on Shutdown");
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to shutdown remotely", e);
            }
        }

        private void SubscribeClosingController()
        {
            this._controllerSet.ClosingController.Closing += this.ClosingControllerOnClosing;
            this._controllerSet.UserAwareCloseRequestController.CloseByUserRequested += this.UserAwareCloseRequestControllerOnCloseByUserRequested;
            this._controllerSet.UserAwareCloseRequestController.CloseAllOtherTabsByUserRequested += this.UserAwareCloseAllOtherTabsRequestControllerOnCloseByUserRequested;
        }

        private void SubscribeHwndOverlay(Point location, Size size)
        {
            // Emits the creation-time location at once, then at most one sampled value per 0.2 s.
            // Example: moves at 0.05, 0.10 and 0.15 s produce a single update carrying the 0.15 s
            // point. DistinctUntilChanged covers only the sampled events, so a first sample equal
            // to the initial point is still sent.
            this._aggregatedLocationChangedSubscription = Observable.Concat(
                Observable.Return(location),
                Observable.FromEvent<Point>(h => this._hwndOverlay.MagnetoContainerLocationChanged += h, h => this._hwndOverlay.MagnetoContainerLocationChanged -= h)
                    .Sample(LocationAndSizeChangedThrottle)
                    .DistinctUntilChanged()
                    .ObserveOn(this._backgroundScheduler))
                .Subscribe(this.HandleLocationChanged);

            this._aggregatedSizeChangedSubscription = Observable.Concat(
                Observable.Return(size),
                Observable.FromEvent<Size>(h => this._hwndOverlay.MagnetoContainerSizeChanged += h, h => this._hwndOverlay.MagnetoContainerSizeChanged -= h)
                    .Sample(LocationAndSizeChangedThrottle)
                    .DistinctUntilChanged()
                    .ObserveOn(this._backgroundScheduler))
                .Subscribe(this.HandleSizeChanged);

            // State changes are not throttled and reach HandleWindowStateChanged on whatever
            // thread the overlay raises them.
            this._hwndOverlay.MagnetoContainerStateChanged += this.HandleWindowStateChanged;
        }

        private void SubscribeContainerState()
        {
            this._controllerSet.TitleOverrideController.IsTitleOverridenChanged += this.OnTitleOverrideChanged;
            this._controllerSet.ContainerStateController.IsSingleComponentChanged += this.OnIsSingleComponentChanged;
        }

        private void SubscribeIsActiveChanged()
        {
            this._controllerSet.ActivationController.IsActiveChanged += this.HandleIsActiveChanged;
        }

        private void SubscribeIsSelectedChanged()
        {
            this._controllerSet.SelectionController.IsSelectedChanged += this.HandleIsSelectedChanged;
        }

        private void UnSubscribeContainerState()
        {
            this._controllerSet.TitleOverrideController.IsTitleOverridenChanged -= this.OnTitleOverrideChanged;
            this._controllerSet.ContainerStateController.IsSingleComponentChanged -= this.OnIsSingleComponentChanged;
        }

        private void UnSubscribeIsActiveChanged()
        {
            this._controllerSet.ActivationController.IsActiveChanged -= this.HandleIsActiveChanged;
        }

        private void UnSubscribeIsSelectedChanged()
        {
            this._controllerSet.SelectionController.IsSelectedChanged -= this.HandleIsSelectedChanged;
        }

        private void UnSubscribeClosingController()
        {
            this._controllerSet.ClosingController.Closing -= this.ClosingControllerOnClosing;
            this._controllerSet.UserAwareCloseRequestController.CloseByUserRequested -= this.UserAwareCloseRequestControllerOnCloseByUserRequested;
            this._controllerSet.UserAwareCloseRequestController.CloseAllOtherTabsByUserRequested -= this.UserAwareCloseAllOtherTabsRequestControllerOnCloseByUserRequested;
        }

        private void UnSubscribeHwndOverlay()
        {
            // Overlay subscriptions exist only once an overlay has been created, so the Rx handles
            // are touched only then.
            if (this._hwndOverlay != null)
            {
                this._aggregatedLocationChangedSubscription.Dispose();
                this._aggregatedSizeChangedSubscription.Dispose();

                this._hwndOverlay.MagnetoContainerStateChanged -= this.HandleWindowStateChanged;
            }
        }

        private void ClosingControllerOnClosing(object sender, CancelEventArgs args)
        {
            // Every local close is cancelled here and the decision is passed to the remote side
            // through ClosingRequest.
            args.Cancel = true;

            this.CloseRemoteView();
        }

        public void CloseRemoteView()
        {
            Action closeRemoteViewAction = () =>
            {
                try
                {
                    this._remoteClientServiceFacade.ClosingRequest();
                }
                catch (Exception e)
                {
                    Logger.Warn("Failed to request closing remotely", e);
                }
            };

            // The remote request runs on the background scheduler, so the Closing event returns
            // without waiting for the remote side. Failures are only logged.
            Task.Factory.StartNew(closeRemoteViewAction, CancellationToken.None, TaskCreationOptions.PreferFairness, this._backgroundTaskScheduler);
        }

        private void ChangeOverlayWindowParent(IWindow window)
        {
            // Double-checked creation: the unlocked test avoids the lock once the overlay exists,
            // and the test inside the lock stops two concurrent feed windows from both creating
            // one.
            if (this._hwndOverlay == null)
            {
                lock (this._windowAccess)
                {
                    if (this._hwndOverlay == null)
                    {
                        // Constructor, location and size are all taken in one UI-thread call, so
                        // the initial geometry matches the window the overlay was built for.
                        HwndOverlayCreationResult result = this.RunOnUiThread(() => new HwndOverlayCreationResult
                        {
                            OverlayWindow = new HwndOverlayWindow(window, this._winApi, this._overlayWindowBehaviorStrategySelector.Select()),
                            Location = new Point(window.Left, window.Top),
                            Size = new Size(window.Width, window.Height)
                        });

                        this._hwndOverlay = result.OverlayWindow;

                        // Null only when RunOnUiThread skipped the call because dispatcher
                        // shutdown had started. In that case no subscriptions are made.
                        if (this._hwndOverlay != null)
                        {
                            this.SubscribeHwndOverlay(result.Location, result.Size);
                        }
                    }
                }
            }
            else
            {
                // Later windows from the feed re-parent the existing overlay instead of creating a
                // new one.
                this.RunOnUiThread(() => this._hwndOverlay.ChangeParent(window));
            }
        }

        private void HandleLocationChanged(Point location)
        {
            Logger.TraceFormat("HandleLocationChanged({0}, {1})", location.X, location.Y);
            try
            {
                // Remote failures are logged and swallowed, so one failed update does not end the
                // Rx subscription that calls this handler.
                this._remoteClientServiceFacade.SetLocation(location);
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to set location remotely", e);
            }
        }

        private void HandleSizeChanged(Size size)
        {
            Logger.TraceFormat("HandleSizeChanged({0}, {1})", size.Width, size.Height);
            try
            {
                this._remoteClientServiceFacade.SetSize(size);
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to set size remotely", e);
            }
        }

        private void HandleWindowStateChanged(WindowState windowState)
        {
            Logger.TraceFormat("HandleWindowStateChanged({0})", windowState);

            // Recorded before the remote call, so GetLastWindowState reflects the change even when
            // sending it fails.
            lock (this._windowStateAccess)
            {
                this._lastWindowState = windowState;
            }

            try
            {
                this._remoteClientServiceFacade.SetWindowState(windowState);
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to set window state remotely", e);
            }
        }

        private void OnIsSingleComponentChanged(object sender, EventArgs e)
        {
            // Unlike most handlers, these facade calls are not wrapped in try/catch, and an
            // exception goes back to whoever raised the event.
            this._remoteClientServiceFacade.SetIsSingleComponent(this._controllerSet.ContainerStateController.IsSingleComponent);
        }

        private void OnTitleOverrideChanged(object sender, EventArgs e)
        {
            this._remoteClientServiceFacade.SetTitleOverride(this._controllerSet.TitleOverrideController.IsTitleOverriden);
        }

        private void HandleIsActiveChanged(object sender, PropertyChangedEventArgs<bool> propertyChangedEventArgs)
        {
            // The event args are ignored. IsActive is read when the queued task runs, so the
            // remote side receives the value current at that moment rather than the one carried by
            // the event.
            this._changeIsActiveQueue.Continue(() => Task.Factory.StartNew(this.SynchronizeRemoteIsActive, CancellationToken.None, TaskCreationOptions.PreferFairness, this._backgroundTaskScheduler));
        }

        private void HandleIsSelectedChanged(object sender, PropertyChangedEventArgs<bool> propertyChangedEventArgs)
        {
            // Same pattern as activation, using its own queue, so selection and activation updates
            // are queued separately.
            this._changeIsSelectedQueue.Continue(() => Task.Factory.StartNew(this.SynchronizeRemoteIsSelected, CancellationToken.None, TaskCreationOptions.PreferFairness, this._backgroundTaskScheduler));
        }

        private void SynchronizeRemoteIsSelected()
        {
            try
            {
                this._remoteClientServiceFacade.SetIsSelected(this._controllerSet.SelectionController.IsSelected);
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to set IsSelected remotely", e);
            }
        }

        private void SynchronizeRemoteIsActive()
        {
            try
            {
                this._remoteClientServiceFacade.SetIsActive(this._controllerSet.ActivationController.IsActive);
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to set IsActive remotely", e);
            }
        }

        private void SubscribeControllerSet()
        {
            SubscribeClosingController();
            SubscribeIsActiveChanged();
            SubscribeIsSelectedChanged();
            SubscribeContainerState();
        }

        private void UnSubscribeControllerSet()
        {
            // Teardown order differs from SubscribeControllerSet and also disposes the overlay
            // subscriptions. Every step removes handlers, so calling it twice, as Dispose after
            // InitializeShutdown does, just repeats the removals.
            UnSubscribeContainerState();
            UnSubscribeIsActiveChanged();
            UnSubscribeIsSelectedChanged();
            UnSubscribeHwndOverlay();
            UnSubscribeClosingController();
        }

        private void RunOnUiThread(Action action)
        {
            // Once dispatcher shutdown has started the action is dropped with a warning, because
            // waiting for the UI task factory would block forever.
            if (this._applicationProxy.Dispatcher.HasShutdownStarted)
            {
                Logger.WarnFormat($"{nameof(RunOnUiThread)}(Action) was called after application was shut down. Skipping execution as the call will hang.");
                return;
            }

            // Blocks until the action finishes. An exception thrown inside the action reaches the
            // caller wrapped in an AggregateException, through Wait here and through Result in the
            // generic overload.
            this._uiTaskFactory.StartNew(action)
                .Wait();
        }

        private T RunOnUiThread<T>(Func<T> extractor)
        {
            if (this._applicationProxy.Dispatcher.HasShutdownStarted)
            {
                Logger.WarnFormat($"{nameof(RunOnUiThread)}(Func) was called after application was shut down. Skipping execution as the call will hang.");
                // Callers receive default(T) here: null for references, IntPtr.Zero for GetHwnd,
                // or a creation result with a null overlay.
                return default;
            }

            return this._uiTaskFactory.StartNew(extractor)
                .Result;
        }

        private IntPtr GetRemoteViewHandle()
        {
            // A synchronous facade call. The constructor evaluates it while resolving the handle
            // to register for focus.
            return this._remoteClientServiceFacade.GetHandle();
        }

        private void UserAwareCloseRequestControllerOnCloseByUserRequested()
        {
            // Both user-close handlers report the tab's ComponentKey to the close-request sink and
            // close nothing themselves.
            this._tabCloseUserRequestSink.RequestCloseByUser(this._controllerSet.UiComponent.ComponentKey);
        }

        private void UserAwareCloseAllOtherTabsRequestControllerOnCloseByUserRequested()
        {
            this._tabCloseUserRequestSink.RequestCloseAllOtherTabsByUser(this._controllerSet.UiComponent.ComponentKey);
        }
    }
}
