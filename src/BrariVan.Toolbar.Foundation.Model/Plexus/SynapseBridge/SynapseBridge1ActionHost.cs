/*
 * Handles Synapse launch requests by first forwarding each one to Synapse's own toolbar launch.
 * Only for applications mapped as Plexus clients, it then waits for the launched Plexus instance
 * to connect and for its Synapse proxy to resolve. It then rewrites the response so that it
 * carries the proxy's Synapse instance id. Unmapped or non-Plexus applications get Synapse's
 * response back unchanged.
 */
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar;
using BrariVan.Toolbar.Plexus;
using BrariVan.Synapse.Client;
using Plexus;
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
	// This hook is needed to intercept action invocations from Synapse and see if the application is mapped to a Plexus one
	// Then decorate the invocation so that the Synapse bridge keeps track on the link between the new Plexus app instance and the invoking Synapse identity
	// Otherwise the bridge is not able to route calls back to Synapse
	[ManualRegistration]
    internal class SynapseBridge1ActionHost : ISynapseBridge1ActionHost
    {
	    private static readonly ILogger Log = LogManager.GetLogger<SynapseBridge1ActionHost>();

		public SynapseBridge1ActionHost(IRunningApplicationRepository runningApplicationRepository,
			Lazy<IBridgeController> bridgeControllerLazy)
		{
			_runningApplicationRepository = runningApplicationRepository;
			_bridgeControllerLazy = bridgeControllerLazy;
		}

		/// <summary>
		/// Re-evaluated on every access, so each step below reads whatever connection the bridge
		/// controller reports as active at that moment. The lazy controller itself is created on
		/// first use.
		/// </summary>
		IInteropConnection InteropConnection => _bridgeControllerLazy.Value.ActiveInteropConnection;

		public async Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message,
			IInvocationContext invocationContext)
		{
			Log.Info("Received launch request by Synapse: appKey={0}, launchMode={1}", message.ApplicationKey, message.ApplicationLaunchMode);
			// The launch always goes to Synapse first, so it happens even when the application
			// turns out not to be mapped.
			var responseMsg = await InteropConnection.SynapseClient.Toolbar1.LaunchApplication4(message).ConfigureAwait(false);

			ApplicationDto mapping;
			if (!InteropConnection.ProxyConnectionRepository.ApplicationMap.TryGetMappingByAppKey(message.ApplicationKey, out mapping)
				|| mapping.ClientType != ApplicationClientType.Plexus)
			{
				return responseMsg; // skipping
			}

			// The Plexus instance id comes from the PLEXUS_APP_INSTANCE_ID environment variable in
			// the launch response. The name match is case-sensitive, and First throws
			// InvalidOperationException if no such variable exists.
			var appInstanceId = UniqueId.FromString(responseMsg.EnvironmentVariables.First(variable => variable.Name.Equals("PLEXUS_APP_INSTANCE_ID")).Value);
			Log.Info("Resolving Synapse proxy connection after launching Plexus app through Synapse: synapseAppKey={0}, plexusAppKey={1}, plexusAppInstanceId={2}",
				message.ApplicationKey, mapping.PlexusName, appInstanceId);

			var cancellationSource = InteropApplicationLauncherHelper.GetApplicationClosedCancellationSource(_runningApplicationRepository, message.ApplicationKey, 
				responseMsg.ApplicationInstanceId);
			try
			{
				// Works in two steps: wait for the Plexus instance to connect under the mapped
				// Plexus name, then resolve the proxy for that connection id. Both waits share one
				// cancellation token.
				var plexusConnectionDescriptor = await InteropConnection.ProxyConnectionRepository.ResolvePlexusConnectionAsync(
					appInstanceId, mapping.PlexusName, cancellationSource.Token).ConfigureAwait(false);
				
				var proxyConnection = await InteropConnection.ProxyConnectionRepository.ResolvePlexusToSynapseProxyAsync(
					plexusConnectionDescriptor.ConnectionId, cancellationSource.Token).ConfigureAwait(false);

				Log.Info("Resolved Synapse proxy connection after launching Plexus app through Synapse: synapseAppKey={0}, synapseAppInstanceId={1}, plexusAppKey={2}, plexusAppInstanceId={3}",
					message.ApplicationKey, proxyConnection.SynapseIdentity.ApplicationInstanceId, mapping.PlexusName, appInstanceId);

				// Return the actual instance id
				return ApplicationLaunchResponseMessage2.NewBuilder()
					.SetApplicationInstanceId(proxyConnection.SynapseIdentity.ApplicationInstanceId)
					.SetEnvironmentVariables(responseMsg.EnvironmentVariables)
					.SetIsNewInstanceLaunched(responseMsg.IsNewInstanceLaunched)
					.Build();
			}
			catch (OperationCanceledException) when (cancellationSource.IsCancellationRequested)
			{
				// Only cancellation raised while this source is cancelled becomes this error,
				// worded as "Application KEY#ID closed or timed-out...". Any other
				// OperationCanceledException propagates unchanged.
				throw new InvalidOperationException("Application " + message.ApplicationKey + "#" + 
					responseMsg.ApplicationInstanceId + " closed or timed-out while waiting for its connection after launch request from Synapse");
			}
		}

		private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly Lazy<IBridgeController> _bridgeControllerLazy;

	}
}
