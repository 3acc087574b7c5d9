/*
 * Hosts the workspace client as a WCF service. The first read of the lazy host, triggered by
 * Initialize, builds a ServiceHost around one instance from the factory. It then adds a single
 * endpoint at a callback address derived from the configured host id, attaches correlation-id
 * propagation, and opens the host.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Logging;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    [ManualRegistration]
    internal class WorkspaceClientServiceProvider : IWorkspaceClientServiceProvider
    {
        private readonly Lazy<ServiceHost> _workspaceClientHost;
        private readonly IMagnetoSettingsProvider _magnetoSettingsProvider;
        private readonly IIpcDescriptor _ipcDescriptor;
        private readonly Func<IWorkspaceClientService> _workspaceClientServiceFactory;

        public WorkspaceClientServiceProvider(IMagnetoSettingsProvider magnetoSettingsProvider, IIpcDescriptor ipcDescriptor, Func<IWorkspaceClientService> workspaceClientServiceFactory)
        {
            _magnetoSettingsProvider = magnetoSettingsProvider;
            _ipcDescriptor = ipcDescriptor;
            _workspaceClientServiceFactory = workspaceClientServiceFactory;
            // The default Lazy mode lets only one thread run CreateWorkspaceClientService, so only
            // one host is ever built and opened. An exception thrown during creation is cached and
            // rethrown on later Initialize calls.
            _workspaceClientHost = new Lazy<ServiceHost>(CreateWorkspaceClientService);
        }

        public void Initialize()
        {
            // Reading Value forces the host to be created on the first call; later calls reuse the
            // already opened host.
            _ = _workspaceClientHost.Value;
        }

        private ServiceHost CreateWorkspaceClientService()
        {
            // The ServiceHost(object) constructor serves every call with this single instance
            // rather than creating one per session or call.
            var host = new ServiceHost(_workspaceClientServiceFactory());
            
            var methodAddress = _ipcDescriptor.GetWorkspaceChannelCallbackAddress(_magnetoSettingsProvider.GetMagnetoHostId());
            host.AddServiceEndpoint(typeof(IWorkspaceClientService), _ipcDescriptor.Binding, new Uri(methodAddress))
                .EndpointBehaviors.Add(new PropagateCorrelationIdBehavior(LogContextExtensions.DefaultLogContextProvider));

            // Endpoints and behaviors are added before Open because the host's description is
            // fixed once it opens.
            host.Open();

            return host;
        }
    }
}
