/*
 * Pairs bundle instance ids with ambassador proxies and remembers which consumer belongs to each
 * connected application instance. TryAddConnectedAmbassador builds a proxy from the Synapse
 * mission-control client for an originator and offers it to the awaitable map under the bundle id.
 * ConnectToBundleAmbassador awaits the map entry for a bundle id, then records the caller's
 * consumer under that proxy's instance reference. TryGetMagnetoAmbassadorConsumer later reads that
 * second map, so a consumer is found only after ConnectToBundleAmbassador has completed for its
 * instance.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Synapse.Client.Provide;
using GarlaTro.Magneto;
using GarlaTro.Magneto.Ambassador;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    internal class MagnetoAmbassadorConnector : IMagnetoAmbassadorConnector, IMagnetoAmbassadorsConsumer
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoAmbassadorConnector>();
        /// <summary>
        /// Lazy, so the connection is resolved on the first TryAddConnectedAmbassador call rather
        /// than at construction.
        /// </summary>
        private readonly Lazy<ISynapseConnection> _synapseConnection;
        private readonly AwaitableDictionary<string, MagnetoAmbassadorProxy> _bundleInstanceIdToAmbassadorMap = new AwaitableDictionary<string, MagnetoAmbassadorProxy>();
        /// <summary>
        /// Keyed by the proxy's instance reference, not by bundle id.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<ApplicationInstanceReference, IMagnetoAmbassadorConsumer> _ambassadorConsumers = new System.Collections.Concurrent.ConcurrentDictionary<ApplicationInstanceReference, IMagnetoAmbassadorConsumer>();

        public MagnetoAmbassadorConnector(Lazy<ISynapseConnection> synapseConnection)
        {
            _synapseConnection = synapseConnection;
        }

        public async Task<IMagnetoAmbassadorProxy> ConnectToBundleAmbassador(string bundleInstanceId, IMagnetoAmbassadorConsumer ambassadorConsumer)
        {
	        Log.Debug("ConnectToBundleAmbassador, bundleInstanceId=" + bundleInstanceId);
            var proxy = await _bundleInstanceIdToAmbassadorMap.GetValue(bundleInstanceId);
            Log.Debug("Bundle ambassador connected, bundleInstanceId=" + bundleInstanceId);

			// Indexer assignment, so a second connect for the same instance replaces the earlier
			// consumer instead of failing.
			_ambassadorConsumers[proxy.InstanceReference] = ambassadorConsumer;
            return proxy;
        }

        public bool TryGetMagnetoAmbassadorConsumer(ApplicationInstanceReference invocationContextOriginator, out IMagnetoAmbassadorConsumer consumer)
        {
            return _ambassadorConsumers.TryGetValue(invocationContextOriginator, out consumer);
        }

        public bool TryAddConnectedAmbassador(ApplicationInstanceReference invocationContextOriginator, string bundleInstanceId)
        {
            var ambassadorProxy = _synapseConnection.Value.MagnetoClient.CreateAmbassador1Proxy(invocationContextOriginator.Instance);
            var bundleAmbassador = new MagnetoAmbassadorProxy(invocationContextOriginator, ambassadorProxy);
            // When TrySetValue reports false, the call is logged as a legacy connection and false
            // is returned to the caller.
            if (_bundleInstanceIdToAmbassadorMap.TrySetValue(bundleInstanceId, bundleAmbassador))
            {
                Log.Debug($"Ambassador connected, bundleInstanceId={bundleInstanceId}, originator={invocationContextOriginator}");
                return true;
            }

            Log.Debug($"Legacy ambassador connected, bundleInstanceId={bundleInstanceId}, originator={invocationContextOriginator}");
            return false;
        }
    }
}
