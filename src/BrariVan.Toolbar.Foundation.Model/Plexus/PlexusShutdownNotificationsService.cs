/*
 * Hooks into toolbar shutdown so that every application currently exposing the PrepareToShutdown
 * method is asked to prepare before the toolbar exits. Discovery and each call go through the
 * toolbar client of the bridge's active interop connection. Failures are logged as warnings and
 * never rethrown, so an unreachable or failing application cannot stop the shutdown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using Plexus;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    [ManualRegistration]
    internal class PlexusShutdownNotificationsService : IToolbarApplicationService
    {
        private static readonly ILogger Log = LogManager.GetLogger<PlexusShutdownNotificationsService>();

        private readonly Lazy<IToolbarContext> _toolbarContext;
        private readonly Lazy<SynapseBridge.IBridgeController> _bridgeController;

        public PlexusShutdownNotificationsService(
            Lazy<IToolbarContext> toolbarContext,
            Lazy<SynapseBridge.IBridgeController> bridgeController)
        {
            _toolbarContext = toolbarContext;
            _bridgeController = bridgeController;
        }

        public Task Initialize()
        {
            // The shutdown event hands over an operation delegate, and the handler passes it the
            // notification routine. Reading Value here also resolves the lazy context at
            // initialization time.
            _toolbarContext.Value.ToolbarShuttingDown += operation => operation(InvokePrepareToShutdown);
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Resolved on every access, so discovery and each call use whichever interop connection is
        /// active at that moment.
        /// </summary>
        private Task<IToolbarClient> ToolbarClient => _bridgeController.Value.ActiveInteropConnection.PlexusClientRepository.GetClientAsync<IToolbarClient>();

        private async Task InvokePrepareToShutdown()
        {
            Log.Info("Invoking InvokePrepareToShutdown");
            try
            {
                // Finds providers of PrepareToShutdown that are currently online, with one entry
                // per provider connection.
                var onlineClients = await (await ToolbarClient).DiscoveryInvoker
                    .DiscoverOnlineAsync(GracefulShutdownService.DefaultDescriptor.PrepareToShutdownMethod);
                Log.Info($"Got {onlineClients.Count} clients with implementation of PrepareToShutdownMethod");
                if (onlineClients.Count == 0)
                {
                    return;
                }

                // All providers are called in parallel. Each call catches its own exceptions, so
                // one failure does not fault the combined task or skip the others.
                await Task.WhenAll(onlineClients.Select(InvokePrepareToShutdown));
                Log.Info($"Finished call of PrepareToShutdownMethod for {onlineClients.Count} online clients");
            }
            catch (Exception e)
            {
                // Covers failures to get the client or to discover providers. These are logged and
                // the shutdown continues.
                Log.Warn(e, "Caught exception during call of InvokePrepareToShutdown method");
            }
        }

        private async Task InvokePrepareToShutdown(DiscoveredOnlineMethod<PrepareToShutdownRequest, PrepareToShutdownResponse> methodReference)
        {
            var appId = methodReference.ProvidedMethod.ProvidedService.ApplicationId;
            // The provider's connection id is logged next to the application id to tell apart
            // several instances of the same application.
            var consumerId = methodReference.ProviderConnectionId;
            Log.Info($"Calling {methodReference.ProvidedMethod.Name} for {appId} ({consumerId.String})");
            try
            {
                // Sends an empty request through the discovered call descriptor, and the response
                // is ignored.
                await (await ToolbarClient).CallInvoker.CallUnary(methodReference.CallDescriptor, new PrepareToShutdownRequest());
                Log.Info($"Successfully finished call of {methodReference.ProvidedMethod.Name} for {appId} ({consumerId.String})");
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Caught exception during attempt to call {methodReference.ProvidedMethod.Name} for {appId} ({consumerId.String})");
            }
        }
    }
}
