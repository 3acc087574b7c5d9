/*
 * Forwards client-click notifications from the multi-process host to a remote view notification
 * service. The constructor gets or creates the multi-process host ambassador. Once that
 * ambassador's connection task completes, it builds a channel operation provider for the service
 * address tied to magnetoHostId, and every click is queued as a continuation on that provider
 * task.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Native;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal class MultiProcessHostConnector : IMultiProcessHostCallback
    {
        private readonly Task<IChannelOperationProvider<IRemoteViewNotificationService>> _notificationServiceProxyTask;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public MultiProcessHostConnector(IAmbassadorRepository ambassadorRepository,
                                         IIpcDescriptor ipcDescriptor,
                                         IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
                                         string magnetoHostId,
                                         TaskScheduler backgroundTaskScheduler)
        {            
            _backgroundTaskScheduler = backgroundTaskScheduler;
            var multiHostProc = ambassadorRepository.GetOrCreateMultiProcHostAmbassador();
            var connectTask = multiHostProc.ConnectTask;
            // ContinueWith with no options runs even if the connect task faulted, so the provider
            // is created in either case; both this and the click calls run on the background
            // scheduler.
            _notificationServiceProxyTask = connectTask.ContinueWith(_ => serviceChannelOperationProviderFactory.Create<IRemoteViewNotificationService>(ipcDescriptor.GetNotificationServiceAddress(magnetoHostId), ipcDescriptor.Binding), backgroundTaskScheduler);
        }

        public Task OnClientClicked(NativeWindowsMessage eventData)
        {
            var dto = new RemoteNativeWindowsMessage
            {
                Target = eventData.Target,
                Timestamp = eventData.Timestamp,
                WindowsMessage = eventData.WindowsMessage,
            };
            
            Log.Info(string.Format("Client with wnd: {0} is clicked", eventData.Target));

            // Clicks that arrive before the provider exists wait as continuations; if creating the
            // provider failed, x.Result throws and the returned task faults.
            return _notificationServiceProxyTask.ContinueWith(x => { x.Result.Do(t => t.OnClientClicked(dto)); },
                                                              _backgroundTaskScheduler);
        }

        private static readonly ILog Log = LogManager.GetLogger<MultiProcessHostConnector>();
    }
}
