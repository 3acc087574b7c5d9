/*
 * Tests WCF over named pipes with a single call. On the host side, Initialize opens a ServiceHost
 * around one IpcCheckerWcfContractHost instance at a new GUID-based net.pipe address and records
 * that address in CheckIpcParams. PerformCheck waits for that instance's incoming-call task, then
 * closes and releases the host. After IsCheckRequired stores the address, the client calls Finish
 * once through a channel factory on the thread pool, then closes the channel before the factory.
 * All cleanup goes through DisposeCommunicationObjectSafe.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.IpcChecker.WcfContract;

namespace BrariVan.Toolbar.IpcChecker.IpcChecks.Components
{
    internal class WcfIpcChecker : IComponentIpcChecker, IComponentHostIpcChecker
    {
        private static readonly ILog Log = LogManager.GetLogger<WcfIpcChecker>();
        /// <summary>
        /// Used both as the timeout for the client's call and as the limit for each Close in
        /// DisposeCommunicationObjectSafe.
        /// </summary>
        private static readonly TimeSpan OperationTimeout = TimeSpan.FromSeconds(1);
        private IpcCheckerWcfContractHost _checkerWcfContractHost;
        private string _wcfHostUri;
        private ServiceHost _host;

        public string Name => "wcf";

        async Task IComponentHostIpcChecker.Initialize(CheckIpcParams checkIpcParams)
        {
            _wcfHostUri = checkIpcParams.WcfHostUri = $"net.pipe://autobahn/toolbar/wcfpipe-{Guid.NewGuid()}";
            Log.Info($"Creating host for IpcCheckerWcfContractHost with {_wcfHostUri} endpoint");
            _checkerWcfContractHost = new IpcCheckerWcfContractHost();
            _host = new ServiceHost(_checkerWcfContractHost, new Uri(_wcfHostUri));
            // Host and client both build NetNamedPipeBinding with security None, so the two ends
            // use the same settings.
            _host.AddServiceEndpoint(typeof(IIpcCheckerWcfContractHost), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), _wcfHostUri);
            await _host.OpenAsync();
            Log.Info($"Host for IpcCheckerWcfContractHost with {_wcfHostUri} endpoint has been successfully opened");
        }

        async Task IHostIpcChecker.PerformCheck(CancellationToken cancellationToken)
        {
            try
            {
                Log.Info("Waiting for incoming call on WCF host");
                await _checkerWcfContractHost.WaitForIncomingCallTask.WithWaitCancellation(cancellationToken);
                Log.Info("Received incoming call on WCF host. Starting to close ServiceHost");
                await _host.CloseAsync();
            }
            finally
            {
                // Interlocked.Exchange takes the host and leaves null in one step, so a later
                // Dispose finds null and does nothing, even after a failed or cancelled wait.
                DisposeCommunicationObjectSafe(Interlocked.Exchange(ref _host, null));
                Log.Info("ServiceHost has been successfully closed and disposed");
            }
        }

        bool IComponentClientIpcChecker.IsCheckRequired(CheckIpcParams checkIpcParams)
        {
            if (string.IsNullOrEmpty(checkIpcParams.WcfHostUri))
                return false;

            _wcfHostUri = checkIpcParams.WcfHostUri;
            return true;
        }

        Task IClientIpcChecker.Launch(CancellationToken cancellationToken)
        {
            Log.Info($"Creating WCF client for {_wcfHostUri}");
            // The whole client sequence, including the blocking Finish call, is handed to
            // TaskHelper.RunOnThreadPool together with the token.
            return TaskHelper.RunOnThreadPool(async () =>
            {
                var channelFactory = new ChannelFactory<IIpcCheckerWcfContractHost>(
                    new NetNamedPipeBinding(NetNamedPipeSecurityMode.None),
                    new EndpointAddress(_wcfHostUri));
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await channelFactory.OpenAsync();
                    var client = channelFactory.CreateChannel();
                    // Channels made by ChannelFactory also implement IClientChannel, which exposes
                    // the operation timeout and asynchronous Close.
                    var clientChannel = (IClientChannel)client;
                    try
                    {
                        // With a one-second timeout, Finish throws if the host does not answer in
                        // time.
                        clientChannel.OperationTimeout = OperationTimeout;
                        Log.Info("WCF client successfully created. Making outgoing call");
                        cancellationToken.ThrowIfCancellationRequested();
                        // A synchronous call; the host's PerformCheck is waiting for it.
                        client.Finish();

                        Log.Info("WCF client successfully made outgoing call. Starting to close channel and channel factory");
                        cancellationToken.ThrowIfCancellationRequested();
                        await clientChannel.CloseAsync();
                    }
                    finally
                    {
                        // Also runs after a successful Close; the channel is then in the Closed
                        // state, so it is only disposed.
                        DisposeCommunicationObjectSafe(clientChannel);
                        Log.Info("WCF client channel successfully closed and disposed");
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                    await channelFactory.CloseAsync();
                }
                finally
                {
                    DisposeCommunicationObjectSafe(channelFactory);
                    Log.Info("Channel factory has been successfully closed");
                }
            }, cancellationToken);
        }

        private static void DisposeCommunicationObjectSafe(ICommunicationObject communicationObject)
        {
            if (communicationObject == null)
                return;

            try
            {
                var state = communicationObject.State;
                // Close is skipped for objects that are already faulted, closed or closing. Any
                // exception from Close or Dispose is logged and swallowed, so cleanup inside a
                // finally block never replaces the original error.
                if (state != CommunicationState.Faulted && state != CommunicationState.Closed && state != CommunicationState.Closing)
                {
                    communicationObject.Close(OperationTimeout);
                }

                (communicationObject as IDisposable)?.Dispose();
            }
            catch (Exception e)
            {
                Log.Warn("Failed to close or dispose CommunicationObject", e);
            }
        }

        public void Dispose()
        {
            DisposeCommunicationObjectSafe(Interlocked.Exchange(ref _host, null));
        }
    }
}
