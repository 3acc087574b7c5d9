/*
 * Publishes a remote views host service instance on a WCF endpoint for the lifetime of this
 * object. The constructor derives the endpoint address from the host id, adds a behavior that
 * carries the correlation id, and opens the host. Dispose closes the host.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    using System;
    using System.ServiceModel;
    using Common.Logging;
    using global::GarlaTro.Contracts.Logging;
    using BrariVan.Common;
    using global::GarlaTro.Magneto.RemoteTabs.Contracts;
    using global::GarlaTro.Core.Wcf.Infrastructure;

    /// <summary>
    /// Provides an ability to create proper lifetime management for the remote views host service
    /// </summary>
    internal class RemoteViewsHostServiceWarmUpper : IDisposable
    {
        /// <summary>
        /// Logs the endpoint address at start, after opening and at disposal.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewsHostServiceWarmUpper>();
        private readonly ServiceHost _remoteViewHost;
        private readonly string _hostChannelAddress;

        public RemoteViewsHostServiceWarmUpper(
            IRemoteViewsHostService remoteViewsHostService,
            ILogContextProvider logContextProvider,
            IIpcDescriptor ipcDescriptor,
            string magnetoHostId)
        {
            Guard.ArgumentIsNotNull(remoteViewsHostService, "remoteViewsHostService");
            Guard.ArgumentIsNotNull(ipcDescriptor, "ipcDescriptor");
            Guard.ArgumentIsNotEmpty(magnetoHostId, "magnetoHostId");

            // The address depends on magnetoHostId, so hosts with different ids listen on
            // different endpoints.
            _hostChannelAddress = ipcDescriptor.GetRemoteViewsHostChannelAddress(magnetoHostId);

            Logger.InfoFormat("Starting IRemoteViewsHostService endpoint '{0}'", this._hostChannelAddress);

            // WCF's singleton-instance constructor needs the service type to declare
            // InstanceContextMode.Single, which RemoteViewsHostService does; otherwise Open
            // throws.
            this._remoteViewHost = new ServiceHost(remoteViewsHostService);
            // The endpoint behavior carries the correlation id from the log context provider on
            // calls that reach this endpoint.
            this._remoteViewHost.AddServiceEndpoint(
                    typeof(IRemoteViewsHostService), ipcDescriptor.Binding, new Uri(_hostChannelAddress))
                .EndpointBehaviors
                .Add(new PropagateCorrelationIdBehavior(logContextProvider));
            // The host opens inside the constructor, so a failure to open surfaces as an exception
            // from construction.
            this._remoteViewHost.Open();

            Logger.InfoFormat("Started IRemoteViewsHostService endpoint '{0}'", this._hostChannelAddress);
        }

        /// <summary>
        /// Releases resources associated with remote views host service
        /// </summary>
        public void Dispose()
        {
            Logger.InfoFormat("Disposing IRemoteViewsHostService endpoint '{0}'", this._hostChannelAddress);
            // Close stops the endpoint; calls made after this fail on the client side.
            this._remoteViewHost.Close();
        }
    }
}
