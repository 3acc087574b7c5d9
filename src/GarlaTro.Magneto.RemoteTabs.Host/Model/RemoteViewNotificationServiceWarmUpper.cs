/*
 * Hosts the notification service over WCF for the lifetime of this object. The constructor builds
 * the address from the IPC descriptor and host id, adds an endpoint with the descriptor's binding
 * and opens the host; Dispose closes it.
 */
using System;
using System.ServiceModel;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class RemoteViewNotificationServiceWarmUpper : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewNotificationServiceWarmUpper>();

        private readonly ServiceHost _remoteNotificationHost;
        private readonly string _hostChannelAddress;

        public RemoteViewNotificationServiceWarmUpper(IRemoteViewsHostService remoteViewsHostService,
            RemoteViewNotificationService notificationService,
            GarlaTro.Magneto.RemoteTabs.Contracts.IIpcDescriptor ipcDescriptor, string magnetoHostId)
        {
            Guard.ArgumentIsNotNull(remoteViewsHostService, nameof(remoteViewsHostService));
            Guard.ArgumentIsNotNull(ipcDescriptor, nameof(ipcDescriptor));
            Guard.ArgumentIsNotEmpty(magnetoHostId, nameof(magnetoHostId));

            _hostChannelAddress = ipcDescriptor.GetNotificationServiceAddress(magnetoHostId);
            Logger.InfoFormat("Starting IRemoteViewNotificationService endpoint '{0}'", _hostChannelAddress);
            // Hosting an existing instance requires the service to be a singleton, which
            // RemoteViewNotificationService declares through InstanceContextMode.Single.
            _remoteNotificationHost = new ServiceHost(notificationService);
            _remoteNotificationHost.AddServiceEndpoint(typeof(IRemoteViewNotificationService), ipcDescriptor.Binding,
                _hostChannelAddress);
            // Open runs synchronously, so once construction returns the endpoint accepts clicks;
            // if opening fails, the exception leaves the constructor.
            _remoteNotificationHost.Open();
            Logger.InfoFormat("Started IRemoteViewNotificationService endpoint '{0}'", _hostChannelAddress);
        }

        public void Dispose()
        {
            Logger.InfoFormat("Disposing IRemoteViewsHostService endpoint '{0}'", _hostChannelAddress);
            _remoteNotificationHost.Close();
        }
    }
}
