/*
 * Client-side forwarder that sends click notifications from this process to the host process's
 * notification service over IPC. The channel provider is built lazily on first use from the
 * notification-service address for the host id, and every later call reuses it. OnClientClicked
 * only queues the send on the background task factory and returns at once, so the caller neither
 * waits for the send nor receives its outcome.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Common;

using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class RemoteViewNotificationServiceProxy : IRemoteViewNotificationService
    {
        #region Fields

        private readonly IServiceChannelOperationProviderFactory _serviceChannelOperationProviderFactory;
        private readonly IIpcDescriptor _ipcDescriptor;
        private readonly string _magnetoHostId;
        private readonly TaskFactory _backgroundTaskFactory;
        /// <summary>
        /// Lazy's default thread-safety mode runs CreateProvider at most once, even when the first
        /// sends start concurrently on background threads.
        /// </summary>
        private readonly Lazy<IChannelOperationProvider<IRemoteViewNotificationService>> _provider;

        #endregion Fields

        #region Constructors

        public RemoteViewNotificationServiceProxy(IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
                                                  IIpcDescriptor ipcDescriptor,
                                                  TaskFactory backgroundTaskFactory,
                                                  string magnetoHostId)
        {
            Guard.ArgumentIsNotNull(serviceChannelOperationProviderFactory, nameof(serviceChannelOperationProviderFactory));
            Guard.ArgumentIsNotNull(ipcDescriptor, nameof(ipcDescriptor));
            Guard.ArgumentIsNotNull(backgroundTaskFactory, nameof(backgroundTaskFactory));

            _serviceChannelOperationProviderFactory = serviceChannelOperationProviderFactory;
            _ipcDescriptor = ipcDescriptor;
            _backgroundTaskFactory = backgroundTaskFactory;
            _magnetoHostId = magnetoHostId;
            // No channel is opened during construction; that waits until the first notification is
            // sent.
            _provider = new Lazy<IChannelOperationProvider<IRemoteViewNotificationService>>(CreateProvider);
        }

        #endregion Constructors

        #region Private Methods

        private IChannelOperationProvider<IRemoteViewNotificationService> CreateProvider()
        {
            // The address is derived from the host id, so proxies built with different ids talk to
            // different hosts over the same binding.
            return _serviceChannelOperationProviderFactory.Create<IRemoteViewNotificationService>(_ipcDescriptor.GetNotificationServiceAddress(_magnetoHostId), _ipcDescriptor.Binding);
        }

        #endregion Private Methods

        #region Interface Implementations

        #region IRemoteViewNotificationService

        public void OnClientClicked(RemoteNativeWindowsMessage eventData)
        {
            // eventData is captured by the closure, so the message is sent as it stands when the
            // background task runs.
            _backgroundTaskFactory.StartNew(() => _provider.Value.Do(x => x.OnClientClicked(eventData)));
        }

        #endregion IRemoteViewNotificationService

        #endregion Interface Implementations
    }
}
