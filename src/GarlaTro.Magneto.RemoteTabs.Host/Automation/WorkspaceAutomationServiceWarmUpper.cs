/*
 * Publishes the workspace automation service over WCF for the lifetime of this object, but only
 * when automation is enabled. The constructor validates its arguments, builds the channel address
 * from the host id, and opens a ServiceHost around the given service instance; Dispose closes it.
 * When automation is disabled nothing is opened and Dispose does nothing.
 */
using System;
using System.ServiceModel;

using Common.Logging;

using BrariVan.Common;

using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation
{
    public class WorkspaceAutomationServiceWarmUpper : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<GarlaTro.Magneto.RemoteTabs.Host.Implementation.WorkspaceServiceWarmUpper>();

        private readonly bool _automationEnabled;

        private readonly string _hostChannelAddress;

        private readonly ServiceHost _host;

        public WorkspaceAutomationServiceWarmUpper(IWorkspaceAutomationService workspaceAutomationService, IIpcDescriptor ipcDescriptor, string magnetoHostId, bool automationEnabled)
        {
            // Arguments are checked even when automation is disabled, so a null service or an
            // empty host id fails construction either way.
            Guard.ArgumentIsNotNull(workspaceAutomationService, nameof(workspaceAutomationService));
            Guard.ArgumentIsNotNull(ipcDescriptor, nameof(ipcDescriptor));
            Guard.ArgumentIsNotEmpty(magnetoHostId, nameof(magnetoHostId));

            _automationEnabled = automationEnabled;
            if (_automationEnabled)
            {
                _hostChannelAddress = ipcDescriptor.GetWorkspaceAutomationChannelAddress(magnetoHostId);
                Logger.InfoFormat("Starting IWorkspaceAutomationService endpoint '{0}'", _hostChannelAddress);

                // The endpoint must be added before Open; the returned endpoint object is not
                // needed and is discarded.
                _host = new ServiceHost(workspaceAutomationService);
                _ = _host.AddServiceEndpoint(typeof(IWorkspaceAutomationService), ipcDescriptor.Binding, new Uri(_hostChannelAddress));
                _host.Open();
                Logger.InfoFormat("Started IWorkspaceAutomationService endpoint '{0}'", _hostChannelAddress);
            }
            else
            {
                Logger.InfoFormat("Automation is not enabled");
            }
        }

        public void Dispose()
        {
            // The host exists only when automation was enabled, so the same flag guards Close.
            if (_automationEnabled)
            {
                Logger.InfoFormat("Disposing IWorkspaceService endpoint '{0}'", _hostChannelAddress);
                _host.Close();
            }
        }
    }
}
