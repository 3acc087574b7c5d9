/*
 * Hosts a local WPF control as a view inside a remote host process: Initialize wraps the control,
 * exposes it as a native-handle contract through a local host service, and registers it with the
 * remote views host over a channel. Closing can start on this side, through Close, ClosingRequest
 * or Shutdown, which also tell the host to close the view, or from the host through CloseRequest,
 * which skips that call. Teardown then disposes the view resources on the main context, disposes
 * the host anchor a second later on the thread pool, and raises Closed.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    internal class RemoteViewController : IRemoteViewController, IWindowContextReference, INativeHandleContractOwner
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RemoteViewController));

        private readonly INativeHandleHostFactory _nativeHandleHostFactory;
        private readonly IIpcDescriptor _ipcDescriptor;
        /// <summary>
        /// Collects the caller's disposable and the contract anchor; they are disposed together
        /// during close.
        /// </summary>
        private readonly CompositeDisposable _viewDisposable = new CompositeDisposable();
        /// <summary>
        /// Identity of this view on the host, created per instance and passed in the Register,
        /// Close and BringToFront calls.
        /// </summary>
        private readonly UiKey _remoteViewId = UiKey.Create();
        private INativeHandleContract _viewNativeContractHandle;
        /// <summary>
        /// Stays Empty until Initialize finishes; CloseRemotely uses that to skip the host call for
        /// a view that was never registered.
        /// </summary>
        private UiKey _areaId = UiKey.Empty;
        private Border _placeholder;
        private NativeHandleHostDescriptor _remoteViewHostDescriptor;
        /// <summary>
        /// Last requested active state, kept so NotifyAttached can reapply it; volatile so a write
        /// on one thread is seen by reads on others.
        /// </summary>
        private volatile bool _isActive;

        private readonly IChannelOperationProvider <IRemoteViewsHostService> _channelOperationProvider;

        public event Action Closed = () => { };

        public RemoteViewController(
            INativeHandleHostFactory nativeHandleHostFactory,
            IIpcDescriptor ipcDescriptor,
            IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
            IMagnetoSettingsProvider magnetoSettingsProvider)
        {
            _nativeHandleHostFactory = nativeHandleHostFactory;
            _ipcDescriptor = ipcDescriptor;

            // The channel address is derived from the host ID in the settings, so controllers
            // reading the same host ID reach the same endpoint.
            var toolbarId = magnetoSettingsProvider.GetMagnetoHostId();
            _channelOperationProvider =
                serviceChannelOperationProviderFactory.Create<IRemoteViewsHostService>(
                    _ipcDescriptor.GetRemoteViewsHostChannelAddress(toolbarId),
                    _ipcDescriptor.Binding);
        }

        /// <summary>
        /// Must run before any close or handle request: it sets the placeholder, contract handle
        /// and host descriptor that those paths use.
        /// </summary>
        void IRemoteViewController.Initialize(UiKey areaId, UIElement control, IDisposable disposable, bool showOnlyIfAreaPrepared, PlaceHolderContext placeHolderContext)
        {
            if (disposable != null) _viewDisposable.Add(disposable);
            // The control is wrapped in a Border so that on close it can be detached by clearing
            // Child.
            _placeholder = new Border {Child = control};
            _viewNativeContractHandle = FrameworkElementAdapters.ViewToContractAdapter(_placeholder);
            _viewDisposable.Add(new NativeHandleContractAnchor(_viewNativeContractHandle));
            // A fresh session ID per view gives a distinct client view address for the local host
            // service.
            var clientViewSessionId = Guid.NewGuid().ToString();
            var clientViewAddress = _ipcDescriptor.GetClientViewAddress(clientViewSessionId);
            var service = new NativeHandleContractService(_viewNativeContractHandle, this, placeHolderContext);

            _remoteViewHostDescriptor = _nativeHandleHostFactory.Create(service, clientViewAddress, clientViewSessionId);

            // The area ID fills several fields of the request: app instance (as a string), window
            // correlation, initial region and view area.
            var request = new RemoteViewRegistrationRequest
            {
                ProcessId = Process.GetCurrentProcess().Id,
                RemoteViewId = _remoteViewId,
                RemoteAppInstanceId = new Container<string>(areaId.ToString()),
                RemoteWindowCorrelationId = areaId,
                RemoteViewAddress = _remoteViewHostDescriptor.HostAddress,
                RemoteMenuViewAddress = null,
                RemoteViewHandle = _viewNativeContractHandle?.GetHandle(),
                RemoteContentContainerKey = UiKey.Create(),
                InitialRegionKey = areaId,
                RemoteViewAreaId = areaId,
                ExtensionDescriptors = _remoteViewHostDescriptor.ExtensionDescriptors,
                ShowOnlyIfAreaPrepared = showOnlyIfAreaPrepared
            };

            _channelOperationProvider.Do(s =>
            {
                s.Register(request);
            }, LogContextExtensions.DefaultLogContextProvider);

            // Set only after the Register call returns, so a close that runs earlier skips the
            // remote close.
            _areaId = areaId;
        }

        void IRemoteViewController.Activate()
        {
        }

        void IRemoteViewController.Close()
        {
            Log.Debug($"Close initiated internally for {_areaId}");
            Close(false);
        }

        public void ClosingRequest()
        {
            Log.Debug($"ClosingRequest for {_areaId}");
            Close(false);
        }

        public void CloseRequest()
        {
            Log.Debug($"CloseRequest for {_areaId}");
            Close(true);
        }

        /// <summary>
        /// Runs the close on the thread pool rather than on the calling thread, and does not wait
        /// for it.
        /// </summary>
        public void Shutdown()
        {
            Log.Debug($"Shutdown for {_areaId}");
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(
                    () =>
                    {
                        Close(false);
                    }));
        }

        /// <summary>
        /// closeRequestedFromHost is true only when called from CloseRequest; in that case no Close
        /// call is sent back to the host.
        /// </summary>
        private void Close(bool closeRequestedFromHost)
        {
            Log.Debug($"Disposing view at {_areaId}");

            if (!closeRequestedFromHost)
            {
                CloseRemotely();
            }

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleInMainContext(
                    () =>
                    {
                        _viewDisposable.Dispose();

                        if (_placeholder != null)
                        {
                            _placeholder.Child = null;
                        }
                    }));

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(
                    async () =>
                    {
                        await Task.Delay(1000);

                        _remoteViewHostDescriptor.Anchor.Dispose();
                    }));

            Closed();
        }

        /// <summary>
        /// Failures are logged as warnings and swallowed, so the local teardown in Close continues
        /// after them.
        /// </summary>
        private void CloseRemotely()
        {
            try
            {
                if (_areaId != UiKey.Empty)
                {
                    Log.Debug($"CloseRemotely {_areaId}");

                    _channelOperationProvider.Do(s => s.Close(_remoteViewId), LogContextExtensions.DefaultLogContextProvider);
                }
                else
                {
                    Log.Warn("Closing In-App navigation which is not initialized yet");
                }
            }
            catch (Exception)
            {
                Log.Warn($"Failed to close {_areaId}");
            }
        }

        public void SetLocation(Point location)
        {
        }

        public void SetIsActive(bool isActive)
        {
            _isActive = isActive;
            Activate(isActive);
        }

        public void NotifyAttached()
        {
            Activate(_isActive);
        }

        private void Activate(bool isActive)
        {
        }

        public void SetWindowState(WindowState windowState)
        {
        }

        public void SetWindowSize(Size size)
        {
        }

        /// <summary>
        /// Valid only after Initialize has set the contract handle.
        /// </summary>
        public IntPtr GetHandle()
        {
            return _viewNativeContractHandle.GetHandle();
        }

        public void BringToFront()
        {
            _channelOperationProvider.Do(s => s.BringToFront(_remoteViewId), LogContextExtensions.DefaultLogContextProvider);
        }
    }
}
