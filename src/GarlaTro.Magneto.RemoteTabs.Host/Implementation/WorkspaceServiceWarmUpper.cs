/*
 * Hosts the shared IWorkspaceService instance as a WCF endpoint for as long as this object lives.
 * The constructor builds the channel address from the IPC descriptor and host id, adds the
 * endpoint with a correlation-id behavior and opens the host. Dispose closes the host.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

using Common.Logging;

using BrariVan.Common;

using GarlaTro.Contracts.Logging;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.Implementation
{
    internal class WorkspaceServiceWarmUpper : IDisposable
    {
        private readonly string _hostChannelAddress;
        private readonly ServiceHost _host;
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceServiceWarmUpper>();

        public WorkspaceServiceWarmUpper(IWorkspaceManager workspaceManager, IWorkspaceService workspaceService,
            ILogContextProvider logContextProvider, IIpcDescriptor ipcDescriptor, string magnetoHostId)
        {
            Guard.ArgumentIsNotNull(workspaceManager, nameof(workspaceManager));
            Guard.ArgumentIsNotNull(workspaceService, nameof(workspaceService));
            Guard.ArgumentIsNotNull(ipcDescriptor, nameof(ipcDescriptor));
            Guard.ArgumentIsNotEmpty(magnetoHostId, nameof(magnetoHostId));

            _hostChannelAddress = ipcDescriptor.GetWorkspaceChannelAddress(magnetoHostId);
            Logger.InfoFormat("Starting IWorkspaceService endpoint '{0}'", _hostChannelAddress);

            // Passing an instance rather than a type makes WCF use that one object for every call,
            // which requires the service's InstanceContextMode.Single.
            _host = new ServiceHost(workspaceService);
            ServiceEndpoint serviceEndpoint = _host.AddServiceEndpoint(typeof(IWorkspaceService), ipcDescriptor.Binding, new Uri(_hostChannelAddress));
            // The behavior is added before Open because a WCF host's description cannot be changed
            // once the host is open.
            serviceEndpoint.EndpointBehaviors.Add(new PropagateCorrelationIdBehavior(logContextProvider));

            _host.Open();
            Logger.InfoFormat("Started IWorkspaceService endpoint '{0}'", _hostChannelAddress);
        }

        public void Dispose()
        {
            Logger.InfoFormat("Disposing IWorkspaceService endpoint '{0}'", _hostChannelAddress);
            _host.Close();
        }
    }
}
