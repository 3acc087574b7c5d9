/*
 * Stands in locally for a window whose frame the remote views host draws. The WPF window is never
 * shown: its content sits in a Border placeholder, which is registered with the host the first
 * time the component shows the window. Before registration every forwarded call is dropped, and
 * registration then resends the title and a blocked closability. Afterwards the overridden hooks
 * send each change to the host under _remoteViewId. Host callbacks are started on _uiTaskFactory,
 * and host-applied window state is not echoed back. Closing is a handshake: a close the host asked
 * for is not reported back to it.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Controls;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Logging;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// A Magneto window whose frame lives in the remote tabs host: the window itself is never shown
    /// here. Its content goes, as a native handle contract (as 095's remote view controller hands
    /// a view on), to the remote views host, which shows it in one of its windows; what the
    /// component asks of the window (show, hide, activate, title, size, badge, flashing) is sent to
    /// that host, and what the host's window does comes back through
    /// <see cref="INativeHandleContractOwner"/>. RemoteMagnetoWindowFactory creates it.
    /// </summary>
    internal sealed class RemoteMagnetoWindow : MagnetoWindowBase, IRemoteMagnetoWindow
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoteMagnetoWindow>();

        /// <summary>
        /// Channel to the remote views host; Get is used where an answer is needed, Do for calls
        /// whose result is not used.
        /// </summary>
        private readonly IChannelOperationProvider<IRemoteViewsHostService> _host;
        private readonly IRemoteViewNotificationService _remoteViewNotificationService;
        private readonly IRemoteMagnetoWindowHostFactory _remoteHostFactory;
        private readonly IApplicationProxy _applicationProxy;
        private readonly IVisualUtilities _visualUtilities;
        private readonly IRemoteWindowLayoutProvider _remoteWindowLayoutProvider;
        private readonly ILogContextProvider _logContextProvider;
        private readonly UiKey _contentContainerUiKey;
        private readonly UiKey _regionKey;
        private readonly Container<string> _appInstanceId;
        private readonly UiKey _correlationId;
        private readonly IIpcDescriptor _ipcDescriptor;
        /// <summary>
        /// Every host callback is started through this factory before it touches the window.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Created per window; it names this view in every call to the host.
        /// </summary>
        private readonly UiKey _remoteViewId = UiKey.Create();
        private readonly Border _placeholder;
        /// <summary>
        /// Null until EnsureRegistered runs; IsRegistered is just this check.
        /// </summary>
        private NativeHandleHostDescriptor _hostDescriptor;
        /// <summary>
        /// Native handle of the placeholder's contract. It is sent at registration and used as the
        /// target of reported clicks, and stays zero before registration.
        /// </summary>
        private IntPtr _contractHandle;
        /// <summary>
        /// Cached once the host returns a non-zero handle.
        /// </summary>
        private IntPtr _hostWindowHandle;
        /// <summary>
        /// Starts as the correlation id until SetHostAreaId replaces it; GetLayout uses it.
        /// </summary>
        private UiKey _hostAreaId;
        /// <summary>
        /// Key of the tracked tab, reset to Empty when that tab is removed.
        /// </summary>
        private UiKey _tabKey = UiKey.Empty;
        private bool _isSingleComponent;
        private bool _isTitleOverriden;
        private bool _isSelected;
        /// <summary>
        /// Set only by CloseRequest, so that CloseWindow does not send the close back to the host.
        /// </summary>
        private bool _closeRequestedByHost;
        /// <summary>
        /// True only while ApplyHostState runs; OnPropertyChanged checks it so a window state the
        /// host set is not sent back.
        /// </summary>
        private bool _applyingHostState;
        /// <summary>
        /// Mirrors the host's answers to Show and Hide, since this WPF window's own IsVisible never
        /// reflects the remote view.
        /// </summary>
        private bool _isShown;

        public RemoteMagnetoWindow(IChannelOperationProvider<IRemoteViewsHostService> host,
                                   IRemoteViewNotificationService remoteViewNotificationService,
                                   IRemoteMagnetoWindowHostFactory remoteHostFactory,
                                   IApplicationProxy applicationProxy,
                                   IVisualUtilities visualUtilities,
                                   IRemoteWindowLayoutProvider remoteWindowLayoutProvider,
                                   ILogContextProvider logContextProvider,
                                   UiKey contentContainerUiKey,
                                   UiKey regionKey,
                                   Container<string> appInstanceId,
                                   UiKey correlationId,
                                   IIpcDescriptor ipcDescriptor,
                                   TaskFactory uiTaskFactory)
            : base(WinApi.DpiDepend)
        {
            // Only host is checked for null.
            Guard.ArgumentIsNotNull(host, nameof(host));
            _host = host;
            _remoteViewNotificationService = remoteViewNotificationService;
            _remoteHostFactory = remoteHostFactory;
            _applicationProxy = applicationProxy;
            _visualUtilities = visualUtilities;
            _remoteWindowLayoutProvider = remoteWindowLayoutProvider;
            _logContextProvider = logContextProvider;
            _contentContainerUiKey = contentContainerUiKey;
            _regionKey = regionKey;
            _appInstanceId = appInstanceId;
            _correlationId = correlationId;
            _hostAreaId = correlationId;
            _ipcDescriptor = ipcDescriptor;
            _uiTaskFactory = uiTaskFactory;
            // The content lives in the placeholder, whose native handle the host shows; clicks in
            // it are reported to the host's notification service.
            _placeholder = new Border { Child = ContentHost };
            // Any button other than the right one is reported as a left-button press, carrying the
            // contract handle and the event's timestamp.
            _placeholder.PreviewMouseDown += (s, e) => _remoteViewNotificationService.OnClientClicked(new RemoteNativeWindowsMessage
            {
                WindowsMessage = e.ChangedButton == System.Windows.Input.MouseButton.Right ? WindowsMessage.WM_RBUTTONDOWN : WindowsMessage.WM_LBUTTONDOWN,
                Target = _contractHandle,
                Timestamp = e.Timestamp
            });
            // Loaded follows the placeholder, matching IsContentLoaded below.
            _placeholder.Loaded += (s, e) => RaiseLoaded();
            ShowInTaskbar = false;
        }

        public override bool IsRemoteClient => true;

        public override bool ShouldApplyActivationStrategy => false;

        private bool IsRegistered => _hostDescriptor != null;

        /// <summary>
        /// Once registered, the handle of the host's window that shows the view (asked until the
        /// host has one); before, the local window's.
        /// </summary>
        public override IntPtr Handle
        {
            get
            {
                // The host is asked only after registration, and again on each read while it
                // answers zero. Until then the local window's handle is returned, which
                // base.Handle creates on demand.
                if (IsRegistered && _hostWindowHandle == IntPtr.Zero)
                {
                    _hostWindowHandle = _host.Get(s => s.GetHwnd(_remoteViewId), _logContextProvider);
                }
                return _hostWindowHandle != IntPtr.Zero ? _hostWindowHandle : base.Handle;
            }
        }

        protected override bool IsContentLoaded => _placeholder.IsLoaded;

        protected override bool IsShown => _isShown;

        #region IRemoteMagnetoWindow

        /// <summary>
        /// Uses whichever area, container and tab keys are current when called.
        /// </summary>
        public Task<RemoteAreaLayout> GetLayout() =>
            _remoteWindowLayoutProvider.GetRemoteAreaLayout(_hostAreaId, _contentContainerUiKey, _tabKey);

        public void StartAttractingAttention() => CallHost(s => s.StartAttractingAttention(_remoteViewId));

        public void StopAttractingAttention() => CallHost(s => s.StopAttractingAttention(_remoteViewId));

        public void SetIsSingleComponent(bool isSingle) => _isSingleComponent = isSingle;

        public void SetIsTitleOverriden(bool overriden) => _isTitleOverriden = overriden;

        public void SetHostAreaId(UiKey hostAreaId) => _hostAreaId = hostAreaId;

        public void SetIsSelected(bool isSelected) => _isSelected = isSelected;

        #endregion IRemoteMagnetoWindow

        #region INativeHandleContractOwner

        /// <summary>
        /// CanBeClosed is not forced here, so a blocked window stays open. If it does close, the
        /// host is still told, because _closeRequestedByHost stays false.
        /// </summary>
        public void ClosingRequest() => _uiTaskFactory.StartNew(() => CloseWindow());

        public void CloseRequest()
        {
            // Set synchronously, before the close is scheduled, so the later CloseWindow sees it
            // and does not echo Close to the host.
            _closeRequestedByHost = true;
            _uiTaskFactory.StartNew(() =>
            {
                CanBeClosed = true;
                CloseWindow();
            });
        }

        /// <summary>
        /// The host shuts down: the window closes whatever its closability, telling the host as a
        /// close of its own does.
        /// </summary>
        public void Shutdown() => _uiTaskFactory.StartNew(() =>
        {
            CanBeClosed = true;
            CloseWindow();
        });

        /// <summary>
        /// The flag only suppresses the WindowState echo; local location and size changes make no
        /// host call anyway.
        /// </summary>
        public void SetLocation(Point location) => _uiTaskFactory.StartNew(() => ApplyHostState(() =>
        {
            Left = location.X;
            Top = location.Y;
        }));

        /// <summary>
        /// Activation is raised only when it differs from the current flag.
        /// </summary>
        public void SetIsActive(bool isActive) => _uiTaskFactory.StartNew(() => RaiseHostActivation(isActive));

        public void NotifyAttached() => _uiTaskFactory.StartNew(RaiseAttached);

        public void SetWindowState(WindowState windowState) => _uiTaskFactory.StartNew(() => ApplyHostState(() => WindowState = windowState));

        public void SetWindowSize(Size size) => _uiTaskFactory.StartNew(() => ApplyHostState(() =>
        {
            Width = size.Width;
            Height = size.Height;
        }));

        #endregion INativeHandleContractOwner

        #region IMagnetoWindow

        public override void SetLayoutSize(Size size)
        {
            // The local size is updated even before registration, but the host call is dropped
            // until then.
            base.SetLayoutSize(size);
            CallHost(s => s.SetLayoutSize(_remoteViewId, size));
        }

        /// <summary>
        /// Does not resize the local window or raise Resized; the host gets only the desired size.
        /// </summary>
        public override void SetContentSize(Size desiredSize, Size contentSize, Size footerSize) =>
            CallHost(s => s.SetContentSize(_remoteViewId, desiredSize));

        /// <summary>
        /// The first tab is the content the host shows: the host is told which tab it is.
        /// </summary>
        public override void OnTabAdded(IMagnetoTabComponent tab)
        {
            // Every added tab replaces the tracked key and is sent to the host, so the last tab
            // added is the one GetLayout uses.
            _tabKey = tab.ComponentKey;
            var familyKey = tab.Metadata.GetFamilyKey(tab);
            CallHost(s => s.AssocatedWithTab2(_remoteViewId, tab.ComponentKey, tab.Metadata.FactoryKey, familyKey,
                                              tab.IsContentSerializationSupported));
        }

        public override void OnTabRemoved(IMagnetoTabComponent tab)
        {
            // Removing any other tab leaves the tracked key alone.
            if (tab.ComponentKey == _tabKey)
            {
                _tabKey = UiKey.Empty;
            }
        }

        public override void ClosingActionPerformed() => CallHost(s => s.ClosingActionPerformed(_remoteViewId));

        protected override bool ShowWindow()
        {
            // The first Show registers the view. Unset Left, Top, Width or Height are NaN and are
            // sent as 0, so a never-sized window sends Rect(0,0,0,0). The host's answer becomes
            // the shown flag.
            EnsureRegistered();
            var windowRect = new Rect(OrZero(Left), OrZero(Top), OrZero(Width), OrZero(Height));
            SetIsShown(_host.Get(s => s.Show(_remoteViewId, windowRect), _logContextProvider));
            return _isShown;
        }

        protected override bool HideWindow()
        {
            // Before registration this returns false without calling the host; only a true answer
            // clears the shown flag.
            var hidden = IsRegistered && _host.Get(s => s.Hide(_remoteViewId), _logContextProvider);
            if (hidden)
            {
                SetIsShown(false);
            }
            return hidden;
        }

        /// <summary>
        /// These return false before registration, otherwise the host's answer.
        /// </summary>
        protected override bool ActivateWindow() => IsRegistered && _host.Get(s => s.Activate(_remoteViewId), _logContextProvider);

        public override bool BringToFront() => IsRegistered && _host.Get(s => s.BringToFront(_remoteViewId), _logContextProvider);

        public override bool ShowInactive() => IsRegistered && _host.Get(s => s.ShowInactive(_remoteViewId), _logContextProvider);

        /// <summary>
        /// Closes the local window (so its component closes) and, unless the host asked for the
        /// close or the application is shutting down, tells the host to close the view too.
        /// </summary>
        protected override bool CloseWindow()
        {
            // The host is contacted only if the local close really happened, so a cancelled close
            // sends nothing. After that, the host descriptor's Anchor is disposed.
            var closed = base.CloseWindow();
            if (closed && IsRegistered)
            {
                // Skipped when the host asked for the close or the application is already shutting
                // down.
                if (!_closeRequestedByHost && !_applicationProxy.HasShutdownStarted)
                {
                    CallHost(s => s.Close(_remoteViewId));
                }
                _hostDescriptor.Anchor.Dispose();
            }
            return closed;
        }

        /// <summary>
        /// The base setter calls this only for a non-null descriptor, so flashing always goes to
        /// the host rather than the native flash call.
        /// </summary>
        protected override void Flash(FlashingDescriptor descriptor) =>
            CallHost(s => s.SetFlashingOptions(_remoteViewId, descriptor));

        protected override void OnBadgeChanged(ITabBadge badge) => CallHost(s => s.SetTabBadge(_remoteViewId, badge));

        protected override void OnCanBeClosedChanged(bool canBeClosed) => CallHost(s => s.SetCanBeClosed(canBeClosed, _remoteViewId));

        protected override void OnSizingModeChanged(SizingMode sizingMode) => CallHost(s => s.SetSizingMode(sizingMode, _remoteViewId));

        protected override void OnIsSizeControlledChanged(bool isSizeControlled) => CallHost(s => s.SetIsSizeControlled(isSizeControlled, _remoteViewId));

        /// <summary>
        /// Sends the current Title; EnsureRegistered also calls this to send a title set before
        /// registration.
        /// </summary>
        protected override void OnTitleChanged() => CallHost(s => s.SetTitle(Title, _remoteViewId));

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base runs first, so local events fire before these calls to the host.
            base.OnPropertyChanged(e);
            if (e.Property == SizeToContentProperty)
            {
                CallHost(s => s.SetSizeToContent(SizeToContent, _remoteViewId));
            }
            else if (e.Property == MinWidthProperty || e.Property == MinHeightProperty)
            {
                var size = new Size(MinWidth, MinHeight);
                CallHost(s => s.SetMinSize(size, _remoteViewId));
            }
            else if (e.Property == MaxWidthProperty || e.Property == MaxHeightProperty)
            {
                var size = new Size(MaxWidth, MaxHeight);
                CallHost(s => s.SetMaxSize(size, _remoteViewId));
            }
            else if (e.Property == WindowStateProperty && !_applyingHostState)
            {
                var state = WindowState;
                CallHost(s => s.SetWindowState(_remoteViewId, state));
            }
            else if (e.Property == IconProperty && e.NewValue != null)
            {
                // A null icon is skipped, so clearing the icon is never sent. Otherwise the icon
                // is turned into PNG bytes by the visual utilities with the given size and point.
                var bytes = _visualUtilities.GetPngBytesFromImageSource(Icon, new Size(32, 32), new Point(96, 96));
                CallHost(s => s.SetIcon(_remoteViewId, bytes));
            }
        }

        #endregion IMagnetoWindow

        /// <summary>
        /// Hands the content to the host once: the placeholder becomes a native handle contract,
        /// served at a client view address, and the view is registered with the remote views host.
        /// </summary>
        private void EnsureRegistered()
        {
            // Runs only once, because the host descriptor is kept from then on.
            if (IsRegistered)
            {
                return;
            }

            // WPF's add-in adapter wraps the placeholder as a native handle contract; its handle
            // is what the host embeds.
            var contract = FrameworkElementAdapters.ViewToContractAdapter(_placeholder);
            // A new GUID per registration; it forms the client view address and is also passed to
            // the host factory.
            var sessionId = Guid.NewGuid().ToString();
            _contractHandle = contract.GetHandle();
            // This window is passed as the contract owner, which is how host callbacks reach the
            // methods above.
            _hostDescriptor = _remoteHostFactory.CreateHost(_ipcDescriptor.GetClientViewAddress(sessionId), contract, this, sessionId);

            var request = new RemoteViewRegistrationRequest
            {
                ProcessId = Process.GetCurrentProcess().Id,
                RemoteViewId = _remoteViewId,
                RemoteAppInstanceId = _appInstanceId,
                RemoteViewAddress = _hostDescriptor.HostAddress,
                RemoteViewHandle = _contractHandle,
                RemoteContentContainerKey = _contentContainerUiKey,
                InitialRegionKey = _regionKey,
                RemoteWindowCorrelationId = _correlationId,
                ExtensionDescriptors = _hostDescriptor.ExtensionDescriptors
            };
            // The request carries this process's id, the view id and handle, and the address and
            // extension descriptors from the created host.
            _host.Do(s => s.Register(request), _logContextProvider);
            Logger.DebugFormat("Remote window {0} registered with the remote views host at {1}", _remoteViewId, request.RemoteViewAddress);

            // Whatever was set before registering goes to the host now.
            OnTitleChanged();
            // CanBeClosed defaults to true, so only a blocked state needs sending.
            if (!CanBeClosed)
            {
                OnCanBeClosedChanged(false);
            }
        }

        private void SetIsShown(bool isShown)
        {
            // The visibility event fires only on a real change, with the old value taken as the
            // negation.
            if (_isShown != isShown)
            {
                _isShown = isShown;
                RaiseIsVisibleChanged(isShown);
            }
        }

        /// <summary>
        /// Used for WPF's NaN default on unset Left, Top, Width and Height.
        /// </summary>
        private static double OrZero(double value) => double.IsNaN(value) ? 0 : value;

        private void CallHost(Action<IRemoteViewsHostService> call)
        {
            // Calls made before registration are dropped, not queued.
            if (IsRegistered)
            {
                _host.Do(call, _logContextProvider);
            }
        }

        /// <summary>
        /// State the host reports is applied here without being sent back to it.
        /// </summary>
        private void ApplyHostState(Action apply)
        {
            _applyingHostState = true;
            try
            {
                // The finally block clears the flag even if apply throws, so later local changes
                // are still sent.
                apply();
            }
            finally
            {
                _applyingHostState = false;
            }
        }

        private void RaiseHostActivation(bool isActive)
        {
            // Skipping an unchanged state matters because RaiseIsActiveChanged reports the old
            // value as the negation of the new one.
            if (isActive != IsActiveSafe)
            {
                RaiseIsActiveChanged(isActive);
            }
        }
    }
}
