/*
 * Connect subscribes to discovery messages first, then hooks local broker changes, broadcasts
 * Connected, and last subscribes to metadata changes. Incoming messages update or remove entries
 * in the remote brokers map, and each message from a broker restarts that broker's expiry watch in
 * a concurrent dictionary. Disconnect undoes these steps in roughly reverse order, broadcasts
 * Disconnected, and disposes the timeout manager.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Threading;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    /// <summary>
    /// Keeps the remote brokers map from the discovery messages of the other brokers, and
    /// announces the local broker (its connected multi-machine apps and the multi-machine apps the
    /// metadata names that can be started here) to them. A remote broker that sends nothing for
    /// three ping intervals is dropped from the map.
    /// </summary>
    internal sealed class DiscoveryManager : IDiscoveryManager
    {
        private static readonly ILog Log = LogManager.GetLogger<DiscoveryManager>();
        /// <summary>
        /// How long a remote broker may stay silent before it is removed; every Connected, Ping or
        /// Update message from it restarts this period.
        /// </summary>
        private static readonly TimeSpan BrokerExpiry = TimeSpan.FromSeconds(75);

        private readonly ILocalBrokerMap _localBrokerMap;
        private readonly IModifiableRemoteBrokersMap _remoteBrokersMap;
        private readonly IMetadataModel _metadataModel;
        private readonly IApplicationControl _applicationControl;
        private readonly IDiscoveryProtocol _protocol;
        private readonly ITimeoutManager _timeoutManager;
        /// <summary>
        /// Holds the current expiry watch for each remote broker id; a watch that is replaced or
        /// stopped is disposed.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IDisposable> _expiryWatches = new ConcurrentDictionary<Guid, IDisposable>();
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public DiscoveryManager(ILocalBrokerMap localBrokerMap,
                                IDiscoveryTransport transport,
                                IModifiableRemoteBrokersMap remoteBrokersMap,
                                Func<ITimeoutManager> timeoutManagerFactory,
                                IMetadataModel metadataModel,
                                IApplicationControl applicationControl)
        {
            _localBrokerMap = localBrokerMap;
            _remoteBrokersMap = remoteBrokersMap;
            _metadataModel = metadataModel;
            _applicationControl = applicationControl;
            _protocol = new DiscoveryProtocol(localBrokerMap, transport, timeoutManagerFactory);
            // This timeout manager belongs to this class and is disposed in Disconnect; the
            // protocol receives the factory separately.
            _timeoutManager = timeoutManagerFactory();
        }

        public IRemoteBrokersMap RemoteBrokersMap
        {
            get { return _remoteBrokersMap; }
        }

        public async Task Connect()
        {
            // Subscribes before broadcasting Connected, so pings that other brokers send in reply
            // to that broadcast are not missed.
            var messages = await _protocol.Subscribe(_localBrokerMap.LocalBrokerInfo.BrokerId);
            _subscriptions.Add(messages.Subscribe(OnMessage, e => Log.Error("Discovery message stream failed", e)));
            _localBrokerMap.BrokerInfoChanged += OnLocalBrokerInfoChanged;
            await _protocol.BroadcastConnected();
            // Each dictionary the metadata model publishes starts an asynchronous refresh; its
            // task is handed to IgnoreAwait with the log and a message instead of being awaited.
            _subscriptions.Add(_metadataModel.Subscribe(dictionary => RefreshAvailableLocalApps(dictionary).IgnoreAwait(Log, "Error on refreshing the available local apps")));
        }

        public async Task Disconnect()
        {
            // The handler is unhooked and the subscriptions disposed before Disconnected is sent,
            // so local changes no longer trigger update broadcasts and incoming messages no longer
            // change the map.
            _localBrokerMap.BrokerInfoChanged -= OnLocalBrokerInfoChanged;
            _subscriptions.Dispose();
            await _protocol.BroadcastDisconnected();
            _timeoutManager.Dispose();
        }

        private void OnLocalBrokerInfoChanged(IRemoteBrokerInfo info)
        {
            _protocol.BroadcastUpdated().IgnoreAwait(Log, "Error on broadcasting update");
        }

        private async Task RefreshAvailableLocalApps(IMetadataDictionary dictionary)
        {
            // Keeps only the applications that application control calls multi-machine, then
            // filters those to the available ones; for example, five applications of which two are
            // multi-machine and one is available leave one app for the local broker map.
            var multiMachineApps = dictionary.GetApplications().Where(_applicationControl.IsMultiMachine).ToArray();
            var availableApps = await _applicationControl.FilterAvailable(multiMachineApps);
            _localBrokerMap.RefreshAvailableLocalApps(availableApps.ToArray());
        }

        private void OnMessage(IDiscoveryMessage message)
        {
            var brokerId = message.Data.BrokerId;
            // Messages that carry this broker's own id are dropped, so the local broker never
            // enters the remote map or gets an expiry watch.
            if (brokerId == _localBrokerMap.LocalBrokerInfo.BrokerId)
            {
                return;
            }

            Log.DebugFormat("Received {0}", message);
            switch (message.MessageType)
            {
                case DiscoveryMessageType.Connected:
                    _remoteBrokersMap.Update(message.Data);
                    WatchExpiry(brokerId);
                    // The new broker learns about this one from the ping.
                    _protocol.SendPing(brokerId).IgnoreAwait(Log, "Error on sending ping to {0}", brokerId);
                    break;
                case DiscoveryMessageType.Ping:
                case DiscoveryMessageType.Update:
                    _remoteBrokersMap.Update(message.Data);
                    WatchExpiry(brokerId);
                    break;
                case DiscoveryMessageType.Disconnected:
                    // The watch is stopped before the broker is removed, so no stale watch stays
                    // in the dictionary.
                    StopWatch(brokerId);
                    _remoteBrokersMap.Remove(brokerId);
                    break;
            }
        }

        private void WatchExpiry(Guid brokerId)
        {
            // Each call starts a fresh watch and swaps it in; for example, pings at 0 s and 30 s
            // move the expiry from 75 s to 105 s, because the watch from 0 s is disposed once it
            // is replaced.
            var watch = _timeoutManager.StartWatch(BrokerExpiry, OnBrokerExpired, brokerId);
            IDisposable previous = null;
            // The old watch is captured inside the update delegate but disposed only after
            // AddOrUpdate returns, because ConcurrentDictionary may run that delegate more than
            // once and outside its lock.
            _expiryWatches.AddOrUpdate(brokerId, watch, (id, current) =>
            {
                previous = current;
                return watch;
            });
            previous?.Dispose();
        }

        private void StopWatch(Guid brokerId)
        {
            if (_expiryWatches.TryRemove(brokerId, out var watch))
            {
                watch.Dispose();
            }
        }

        private void OnBrokerExpired(Guid brokerId)
        {
            Log.WarnFormat("Broker {0} sent nothing for {1}; dropping it", brokerId, BrokerExpiry);
            // After the warning, both the watch entry and the broker are forgotten; a later
            // Connected, Ping or Update from the same id starts a new watch.
            _expiryWatches.TryRemove(brokerId, out _);
            _remoteBrokersMap.Remove(brokerId);
        }
    }
}
