/*
 * Bridges two interop systems by keeping their lifecycle events in step with proxies that make an
 * app on one side appear on the other. Each connect event is added to a per-key list of active
 * connections and then announced on a subject for waiting resolvers. When the ApplicationMap maps
 * the app with the matching client type, a proxy is built on the thread pool, connected, and
 * stored only if its connection is still listed. Disconnect events remove the listed connection
 * and tear down the stored proxy. The Resolve methods return a listed connection or stored proxy
 * at once, or else wait for the matching subject notification; because items are always stored
 * before they are announced, a waiter cannot miss one that appears in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using Generated.Interop;
using Plexus;
using Plexus.Interop;
using Plexus.Interop.Metamodel;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using UniqueId = Plexus.UniqueId;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
    /// <summary>
    /// Each shared map is guarded by locking on the map itself. Only the two Create methods nest
    /// locks, and both take the proxy map first and the connection map second; any new nesting must
    /// keep that order.
    /// </summary>
    internal sealed class ProxyConnectionRepository : IProxyConnectionRepository
    {
        private static readonly ILogger Log = LogManager.GetLogger<ProxyConnectionRepository>();
        private readonly IRegistryProvider _registryProvider;
        private readonly SynapseActionMap _synapseActionMap;
        private readonly IClientFactory _clientFactory;
        private readonly IMessagingConnectionFactory _messagingConnectionFactory;
        private readonly MessageTranslator _messageTranslator;
        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;
        private readonly IInteropBrokerDirectoryProvider _interopBrokerDirectoryProvider;
        private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;
        private readonly IAutopushAnalyticServiceClient _analyticServiceClient;
        private readonly IDisposable _plexusAppLifecycleEventSubscription;
        private readonly IDisposable _synapseLifecycleEventSubscription;
        private readonly IPlexusIdRegistrator _plexusIdRegistrator;

        /// <summary>
        /// Holds stored Synapse-to-Plexus proxies keyed by the Synapse reference, meaning the
        /// application plus the connection id used as instance. An entry appears only after its
        /// proxy has connected and its connection was still listed.
        /// </summary>
        private readonly Dictionary<ApplicationInstanceReference, SynapseToPlexusProxy> _synapseToPlexusProxies =
            new Dictionary<ApplicationInstanceReference, SynapseToPlexusProxy>();

        /// <summary>
        /// Fires once for each proxy, after it is in the map, so ResolveSynapseToPlexusProxyAsync
        /// can wait for proxies that are not yet stored.
        /// </summary>
        private readonly Subject<SynapseToPlexusProxy> _synapseToPlexusProxyCreated = new Subject<SynapseToPlexusProxy>();

        /// <summary>
        /// Holds stored Plexus-to-Synapse proxies keyed by Plexus connection id, at most one per
        /// connection.
        /// </summary>
        private readonly Dictionary<UniqueId, PlexusToSynapseProxy> _plexusToSynapseProxies =
            new Dictionary<UniqueId, PlexusToSynapseProxy>();

        private readonly Subject<PlexusToSynapseProxy> _plexusToSynapseProxyCreated = new Subject<PlexusToSynapseProxy>();

        /// <summary>
        /// Groups active Synapse connections by app instance id and application. Each value is a
        /// list because several connections can share one key, and a key is dropped once its list
        /// empties.
        /// </summary>
        private readonly Dictionary<Tuple<string, ApplicationReference>, List<SynapseConnectionDescriptor>> _activeSynapseConnections =
            new Dictionary<Tuple<string, ApplicationReference>, List<SynapseConnectionDescriptor>>();

        /// <summary>
        /// Announces each Synapse connection only after it has been listed.
        /// ResolveSynapseConnectionAsync subscribes to it when the list has no match.
        /// </summary>
        private readonly Subject<SynapseConnectionDescriptor> _synapseAppConnected = new Subject<SynapseConnectionDescriptor>();

        /// <summary>
        /// Groups active Plexus connections by app instance id and app id, kept the same way as the
        /// Synapse list.
        /// </summary>
        private readonly Dictionary<Tuple<UniqueId, string>, List<PlexusConnectionDescriptor>> _activePlexusConnections =
            new Dictionary<Tuple<UniqueId, string>, List<PlexusConnectionDescriptor>>();

        /// <summary>
        /// Announces each Plexus connection after it has been listed; ResolvePlexusConnectionAsync
        /// waits on it.
        /// </summary>
        private readonly Subject<PlexusConnectionDescriptor> _plexusAppConnected = new Subject<PlexusConnectionDescriptor>();

        public ProxyConnectionRepository(
            IRegistryProvider registryProvider,
            ApplicationMap applicationMap,
            SynapseActionMap synapseActionMap,
            IClientFactory clientFactory,
            IMessagingConnectionFactory messagingConnectionFactory,
            MessageTranslator messageTranslator,
            SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider,
            IInteropBrokerDirectoryProvider interopBrokerDirectoryProvider,
            IInteropLifecycleEventListener interopLifecycleEventListener,
            IInteropAppInstancesRepository interopAppInstancesRepository,
            IAutopushAnalyticServiceClient analyticServiceClient,
            IPlexusIdRegistrator plexusIdRegistrator)
        {
            _registryProvider = registryProvider;
            ApplicationMap = applicationMap;
            _synapseActionMap = synapseActionMap;
            _clientFactory = clientFactory;
            _messagingConnectionFactory = messagingConnectionFactory;
            _messageTranslator = messageTranslator;
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
            _interopBrokerDirectoryProvider = interopBrokerDirectoryProvider;
            _interopAppInstancesRepository = interopAppInstancesRepository;
            _analyticServiceClient = analyticServiceClient;
            _plexusIdRegistrator = plexusIdRegistrator;
            // Events can arrive as soon as these subscriptions exist, even before the constructor
            // returns. The handlers read the fields assigned above, so those assignments must stay
            // ahead of the subscriptions.
            _plexusAppLifecycleEventSubscription =
                interopLifecycleEventListener.PlexusAppLifecycleEventStream.Subscribe(OnPlexusEventReceived);
            _synapseLifecycleEventSubscription =
                interopLifecycleEventListener.SynapseLifecycleEventStream.Subscribe(OnSynapseEventReceived);
        }

        public ApplicationMap ApplicationMap { get; }

        /// <summary>
        /// Returns the stored proxy for a Plexus connection id if there is one. Otherwise it waits
        /// until CreatePlexusToSynapseSafeAsync announces a proxy for that id.
        /// </summary>
        public async Task<PlexusToSynapseProxy> ResolvePlexusToSynapseProxyAsync(
            UniqueId connectionId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IDisposable subscription = null;
            // Replay(1) buffers the first match, so a proxy announced after Connect but before
            // FirstAsync subscribes is still delivered.
            var observable = _plexusToSynapseProxyCreated
                .Where(x => x.PlexusConnectionDescriptor.ConnectionId.Equals(connectionId))
                .Replay(1);

            try
            {
                // Connecting inside this lock pairs with the Create method, which stores the proxy
                // under the same lock and only announces it afterwards. Either the proxy is found
                // here, or Connect runs before its announcement.
                lock (_plexusToSynapseProxies)
                {
                    if (_plexusToSynapseProxies.TryGetValue(connectionId, out var proxy))
                    {
                        return proxy;
                    }

                    subscription = observable.Connect();
                }

                // There is no timeout. If no proxy is ever stored for this id, for example because
                // the mapping does not match or the connection closed during creation, only
                // cancellation ends the wait, and it ends as a cancelled task.
                return await observable.FirstAsync().ToTask(cancellationToken);
            }
            finally
            {
                // Detaches the Replay connection from the subject whether the wait finished or was
                // cancelled. On the early return the subscription is still null and nothing is
                // disposed.
                subscription?.Dispose();
            }
        }

        /// <summary>
        /// Returns an active Synapse connection for the app instance and application, or waits for
        /// the next one to connect. Only cancellation stops that wait.
        /// </summary>
        public async Task<SynapseConnectionDescriptor> ResolveSynapseConnectionAsync(
            string appInstanceId,
            ApplicationReference appReference,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            Log.Trace("Resolving Synapse connection by appReference={0}, appInstanceId={1}", appReference, appInstanceId);
            Task<SynapseConnectionDescriptor> task;
            lock (_activeSynapseConnections)
            {
                var key = Tuple.Create(appInstanceId, appReference);
                // Picks the first entry in the list, which is the oldest connection for this key
                // that is still active.
                if (_activeSynapseConnections.TryGetValue(key, out var connections) && connections.Any())
                {
                    Log.Trace("Resolved Synapse connection from active connections list by appReference={0}, appInstanceId={1}", appReference, appInstanceId);
                    task = Task.FromResult(connections.First());
                }
                else
                {
                    Log.Trace("Awaiting Synapse connection: appReference={0}, appInstanceId={1}", appReference, appInstanceId);
                    // The subscription is made inside the lock. OnSynapseAppConnected adds to the
                    // list under this lock and only then announces on a thread-pool task, so a
                    // connection added after this check is announced after this subscription
                    // exists.
                    task = _synapseAppConnected
                        .ObserveOn(ThreadPoolScheduler.Instance)
                        .Where(x => string.Equals(x.ApplicationInstanceId, appInstanceId) && x.Reference.Application.Equals(appReference))
                        .FirstAsync()
                        .ToTask(cancellationToken);
                }
            }

            var result = await task.ConfigureAwait(false);
            Log.Trace("Resolved Synapse connection by appReference={0}, appInstanceId={1}: {2}", appReference, appInstanceId, result);
            return result;
        }

        /// <summary>
        /// Works like ResolveSynapseConnectionAsync, but for Plexus connections keyed by app
        /// instance id and app id.
        /// </summary>
        public async Task<PlexusConnectionDescriptor> ResolvePlexusConnectionAsync(
            UniqueId appInstanceId,
            string appId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            Log.Trace("Resolving Plexus connection by appId={0}, appInstanceId={1}", appId, appInstanceId);
            Task<PlexusConnectionDescriptor> task;
            lock (_activePlexusConnections)
            {
                var key = Tuple.Create(appInstanceId, appId);
                if (_activePlexusConnections.TryGetValue(key, out var connections) && connections.Any())
                {
                    Log.Trace("Resolved Plexus connection from active connections list by appId={0}, appInstanceId={1}", appId, appInstanceId);
                    task = Task.FromResult(connections.First());
                }
                else
                {
                    Log.Trace("Awaiting Plexus connection: appId={0}, appInstanceId={1}", appId, appInstanceId);
                    task = _plexusAppConnected
                        .ObserveOn(ThreadPoolScheduler.Instance)
                        .Where(x => Equals(UniqueId.FromHiLo(x.AppInstanceId.Hi, x.AppInstanceId.Lo), appInstanceId) &&
                                    string.Equals(x.AppId, appId))
                        .FirstAsync()
                        .ToTask(cancellationToken);
                }
            }

            var result = await task.ConfigureAwait(false);
            Log.Trace("Resolved Plexus connection by appId={0}, appInstanceId={1}: {2}", appId, appInstanceId, result);
            return result;
        }

        /// <summary>
        /// Returns the stored proxy for a Synapse reference, or waits for its announcement using
        /// the same Replay-under-lock pattern as ResolvePlexusToSynapseProxyAsync.
        /// </summary>
        public async Task<SynapseToPlexusProxy> ResolveSynapseToPlexusProxyAsync(
            ApplicationInstanceReference appInstanceReference,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Rebuilding the reference from the same application and instance makes it match the
            // keys that CreateSynapseToPlexusProxySafeAsync stores, which come from plain
            // references.
            if (appInstanceReference.IsRemoteInstance)
            {
                // convert to normal instance if needed
                appInstanceReference = new ApplicationInstanceReference(appInstanceReference.Application,
                    appInstanceReference.Instance);
            }

            IDisposable subscription = null;
            var observable = _synapseToPlexusProxyCreated
                .Where(x => x.SynapseConnectionDescriptor.Reference.Equals(appInstanceReference))
                .Replay(1);

            try
            {
                lock (_synapseToPlexusProxies)
                {
                    if (_synapseToPlexusProxies.TryGetValue(appInstanceReference, out var proxy))
                    {
                        return proxy;
                    }

                    subscription = observable.Connect();
                }

                return await observable.FirstAsync().ToTask(cancellationToken);
            }
            finally
            {
                subscription?.Dispose();
            }
        }

        /// <summary>
        /// Lifecycle event kinds other than the three handled below are ignored.
        /// </summary>
        private void OnPlexusEventReceived(AppLifecycleEvent evt)
        {
            Log.Trace("Plexus event received: {0}", evt);
            switch (evt.EventCase)
            {
                case AppLifecycleEvent.EventOneofCase.Connected:
                    OnPlexusAppConnected(ConvertConnectionDescriptor(evt.Connected.ConnectionDescriptor));
                    break;
                case AppLifecycleEvent.EventOneofCase.Disconnected:
                    OnPlexusAppDisconnected(ConvertConnectionDescriptor(evt.Disconnected.ConnectionDescriptor));
                    break;
                // Error events only report the attempt. Nothing is added to the connection list
                // and no proxy is touched.
                case AppLifecycleEvent.EventOneofCase.Error:
                    OnPlexusAppConnectionError(ConvertConnectionDescriptor(evt.Error.ConnectionDescriptor));
                    break;
            }
        }

        /// <summary>
        /// Unlike the Plexus handler, any event type other than connect or disconnect throws here,
        /// on the thread delivering the event.
        /// </summary>
        private void OnSynapseEventReceived(EventMessage1 evt)
        {
            Log.Trace("Synapse event received: {0}", evt.Type);
            switch (evt.Type)
            {
                case EventType1.AppConnected:
                    OnSynapseAppConnected(ConvertConnectionDescriptor(evt.AppConnected.Connection));
                    break;
                case EventType1.AppDisconnected:
                    OnSynapseAppDisconnected(ConvertConnectionDescriptor(evt.AppDisconnected.Connection));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Adds the connection to the list before announcing it, which the Resolve methods rely on.
        /// Both follow-ups run through Task.Run, so the event handler returns without waiting for
        /// subscribers or for proxy setup.
        /// </summary>
        private void OnPlexusAppConnected(PlexusConnectionDescriptor plexusConnection)
        {
            Log.Info("Plexus connection established: {0}", plexusConnection);
            var conectionStatesKey = Tuple.Create(plexusConnection.AppInstanceId, plexusConnection.AppId);
            lock (_activePlexusConnections)
            {
                if (!_activePlexusConnections.TryGetValue(conectionStatesKey, out var connections))
                {
                    connections = new List<PlexusConnectionDescriptor>();
                    _activePlexusConnections[conectionStatesKey] = connections;
                }

                connections.Add(plexusConnection);
            }

            Task.Run(() => NotifyPlexusAppConnectedSafe(plexusConnection));
            // Only apps mapped under this Plexus name with ClientType Plexus get a Synapse-side
            // proxy. An app mapped with ClientType Synapse is still listed and announced, but gets
            // no proxy.
            if (!ApplicationMap.TryMapByPlexusAppName(plexusConnection.AppId, out var mapping) ||
                mapping.ClientType != ApplicationClientType.Plexus)
            {
                return;
            }

            Task.Run(() => CreatePlexusToSynapseSafeAsync(plexusConnection, mapping.SynapseName));
        }

        /// <summary>
        /// Exceptions from subscribers, or from a subject that has already been disposed, are
        /// logged here. Otherwise they would fault the Task that Task.Run returns, which is
        /// discarded.
        /// </summary>
        private void NotifyPlexusAppConnectedSafe(PlexusConnectionDescriptor plexusConnection)
        {
            try
            {
                _plexusAppConnected.OnNext(plexusConnection);
                Log.Trace("Notified about new Plexus connection: {0}", plexusConnection);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while notifying about Plexus connection");
            }
        }

        /// <summary>
        /// Removes only the entry with this connection id, so other connections of the same app
        /// instance stay resolvable.
        /// </summary>
        private void OnPlexusAppDisconnected(PlexusConnectionDescriptor connectionDescriptor)
        {
            Log.Info("Plexus connection removed: {0}", connectionDescriptor);
            lock (_activePlexusConnections)
            {
                var conectionStatesKey = Tuple.Create(connectionDescriptor.AppInstanceId, connectionDescriptor.AppId);
                if (_activePlexusConnections.TryGetValue(conectionStatesKey, out var connections))
                {
                    connections.RemoveAll(x => x.ConnectionId.Equals(connectionDescriptor.ConnectionId));
                    if (connections.Count == 0)
                    {
                        _activePlexusConnections.Remove(conectionStatesKey);
                    }
                }
            }

            // Uses the same mapping test as on connect, so teardown is only attempted for apps
            // whose connections could have started a proxy.
            if (!ApplicationMap.TryMapByPlexusAppName(connectionDescriptor.AppId, out var mapping) ||
                mapping.ClientType != ApplicationClientType.Plexus)
            {
                return;
            }

            Task.Run(() => RemovePlexusToSynapseProxySafeAsync(connectionDescriptor));
        }

        /// <summary>
        /// Logs the app key looked up for the instance and app id, then queues an analytics failure
        /// event. The event uses the app id as its object and the app key as its context.
        /// </summary>
        private void OnPlexusAppConnectionError(PlexusConnectionDescriptor connectionDescriptor)
        {
            var appKey = _interopAppInstancesRepository.GetAppKeyForPlexusInteropId(connectionDescriptor.AppInstanceId,
                connectionDescriptor.AppId);
            Log.Warn(
                string.Format("Unknown application instance attempted to connect to plexus AppKey: {0}, {1}",
                    appKey,
                    connectionDescriptor));
            var featureFailureEvent =
                FeatureFailureEvent.Create(
                    FeatureCategories.Plexus,
                    "Connect With Unknown AppInstanceId",
                    @object: connectionDescriptor.AppId,
                    context: appKey);
            _analyticServiceClient.EnqueueEventPublish(featureFailureEvent);
        }

        /// <summary>
        /// Runs synchronously. It unregisters the instance mapping, drops the map entry and
        /// disposes the proxy all inside the proxy-map lock, so a creation's store check cannot
        /// interleave with the removal.
        /// </summary>
        private void RemovePlexusToSynapseProxySafeAsync(PlexusConnectionDescriptor connectionDescriptor)
        {
            try
            {
                lock (_plexusToSynapseProxies)
                {
                    if (_plexusToSynapseProxies.TryGetValue(connectionDescriptor.ConnectionId, out var proxy))
                    {
                        _interopAppInstancesRepository.UnregisterPlexusToSynapseProxyInstanceMapping(proxy.PlexusConnectionDescriptor.AppInstanceId);
                        Log.Info("Removing Synapse proxy for removed Plexus connection: {{{0}}}: {{{1}}}",
                            connectionDescriptor, proxy.SynapseConnectionDescriptor);
                        _plexusToSynapseProxies.Remove(connectionDescriptor.ConnectionId);
                        proxy.Dispose();
                    }
                    else
                    {
                        // Reached when the disconnect lands before creation has stored the proxy.
                        // Creation then finds the connection gone from the list and disposes its
                        // own proxy.
                        Log.Warn("Cannot find proxy for removed Plexus connection {0}", connectionDescriptor);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while removing proxy for removed Plexus connection: {0}",
                    connectionDescriptor);
            }
        }

        /// <summary>
        /// Mirrors OnPlexusAppConnected: the connection is added to the list, announced on the
        /// thread pool, and gets a proxy only when mapped with ClientType Synapse.
        /// </summary>
        private void OnSynapseAppConnected(SynapseConnectionDescriptor synapseConnectionDescriptor)
        {
            Log.Info("Synapse connection established: {0}", synapseConnectionDescriptor);
            var conectionStatesKey = Tuple.Create(synapseConnectionDescriptor.ApplicationInstanceId, synapseConnectionDescriptor.Reference.Application);
            lock (_activeSynapseConnections)
            {
                if (!_activeSynapseConnections.TryGetValue(conectionStatesKey, out var connections))
                {
                    connections = new List<SynapseConnectionDescriptor>();
                    _activeSynapseConnections[conectionStatesKey] = connections;
                }

                connections.Add(synapseConnectionDescriptor);
            }

            Task.Run(() => NotifySynapseAppConnectedSafe(synapseConnectionDescriptor));
            // The Synapse map lookup uses the string form of the application reference.
            var synapseName = synapseConnectionDescriptor.Reference.Application.ToString();
            if (!ApplicationMap.TryMapBySynapseAppName(synapseName, out var mapping) ||
                mapping.ClientType != ApplicationClientType.Synapse)
            {
                return;
            }

            Task.Run(() => CreateSynapseToPlexusProxySafeAsync(synapseConnectionDescriptor, mapping.PlexusName));
        }

        private void NotifySynapseAppConnectedSafe(SynapseConnectionDescriptor synapseConnectionDescriptor)
        {
            try
            {
                _synapseAppConnected.OnNext(synapseConnectionDescriptor);
                Log.Trace("Notified about new Synapse connection: {0}", synapseConnectionDescriptor);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while notifying about app connection");
            }
        }

        private void OnSynapseAppDisconnected(SynapseConnectionDescriptor synapseConnection)
        {
            Log.Info("Synapse connection removed: {0}", synapseConnection);
            lock (_activeSynapseConnections)
            {
                var conectionStatesKey = Tuple.Create(synapseConnection.ApplicationInstanceId, synapseConnection.Reference.Application);
                if (_activeSynapseConnections.TryGetValue(conectionStatesKey, out var connections))
                {
                    // Matches entries by Reference.Instance, which ConvertConnectionDescriptor
                    // fills from the Synapse connection id.
                    connections.RemoveAll(x => x.Reference.Instance == synapseConnection.Reference.Instance);
                    if (connections.Count == 0)
                    {
                        _activeSynapseConnections.Remove(conectionStatesKey);
                    }
                }
            }

            var synapseName = synapseConnection.Reference.Application.ToString();
            if (!ApplicationMap.TryMapBySynapseAppName(synapseName, out var mapping) ||
                mapping.ClientType != ApplicationClientType.Synapse)
            {
                return;
            }

            Task.Run(() => RemoveSynapseToPlexusProxySafeAsync(synapseConnection));
        }

        /// <summary>
        /// The map entry and instance mapping are removed under the lock. DisconnectAsync is
        /// awaited after the lock is released, because C# does not allow an await inside a lock.
        /// </summary>
        private async Task RemoveSynapseToPlexusProxySafeAsync(SynapseConnectionDescriptor synapseConnection)
        {
            try
            {
                var reference = synapseConnection.Reference;
                SynapseToPlexusProxy proxy;
                lock (_synapseToPlexusProxies)
                {
                    if (_synapseToPlexusProxies.TryGetValue(reference, out proxy))
                    {
                        Log.Info("Removing Plexus proxy for removed Synapse connection {{{0}}}: {{{1}}}",
                            synapseConnection, proxy.PlexusConnectionDescriptor);

                        _interopAppInstancesRepository.UnregisterSynapseToPlexusProxyInstanceMapping(proxy.ProxyAppInteropInstanceId);
                        _synapseToPlexusProxies.Remove(reference);
                    }
                    else
                    {
                        Log.Warn("Plexus proxy not found for removed Synapse connection: {0}", reference);
                        // Happens when a disconnect arrives before creation finished or after
                        // creation failed. Creation then finds the connection gone and does not
                        // store its proxy.
                        return;
                    }
                }

                await proxy.DisconnectAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception while removing Plexus proxy for removed Synapse connection: {0}", synapseConnection);
            }
        }

        /// <summary>
        /// Generates a new interop id and registers it with the broker, then records the instance
        /// mapping and builds and connects the proxy. The proxy is stored only if its connection is
        /// still listed, and only a stored proxy is announced.
        /// </summary>
        private async Task CreateSynapseToPlexusProxySafeAsync(SynapseConnectionDescriptor synapseConnection,
            string plexusName)
        {
            SynapseToPlexusProxy proxy = null;
            try
            {
                var reference = synapseConnection.Reference;
                var proxyInteropId = UniqueId.Generate();
                
                // Must wait for the id to be registered so the broker does not expire it !
                await _plexusIdRegistrator.RegisterPlexusInstanceId(proxyInteropId);

                Log.Info("Adding Plexus proxy for Synapse connection {{{0}}}: {1}, with proxy interop id {2}",
                    synapseConnection, plexusName, proxyInteropId.ToString());
                // This mapping links the proxy's interop id to the Synapse app instance id. It is
                // undone on the not-connected path below and by
                // RemoveSynapseToPlexusProxySafeAsync.
                _interopAppInstancesRepository.RegisterSynapseToPlexusProxyInstanceMapping(proxyInteropId, synapseConnection.ApplicationInstanceId);
                proxy = new SynapseToPlexusProxy(_clientFactory, _registryProvider, _synapseActionMap, _synapseMetadataDictionaryProvider, _messageTranslator, _interopBrokerDirectoryProvider, this, plexusName, synapseConnection, proxyInteropId);
                await proxy.ConnectAsync().ConfigureAwait(false);
                // A second connection with the same reference replaces the stored proxy without
                // disposing the one it replaces.
                // The proxy is stored only if its connection is still listed. The check runs under
                // both locks, so a disconnect either sees the stored proxy or is seen here.
                bool stillConnected;
                lock (_synapseToPlexusProxies)
                {
                    lock (_activeSynapseConnections)
                    {
                        // Checks both the key and Reference.Instance, the same way
                        // OnSynapseAppDisconnected removes entries, so only this exact connection
                        // counts.
                        stillConnected = _activeSynapseConnections.TryGetValue(Tuple.Create(synapseConnection.ApplicationInstanceId, reference.Application), out var connections) &&
                                         connections.Any(x => x.Reference.Instance == reference.Instance);
                    }

                    if (stillConnected)
                    {
                        _synapseToPlexusProxies[reference] = proxy;
                    }
                }

                // Cleanup happens outside the locks because DisconnectAsync is awaited.
                if (!stillConnected)
                {
                    Log.Info("Synapse connection removed while its Plexus proxy was connecting: {0}", synapseConnection);
                    _interopAppInstancesRepository.UnregisterSynapseToPlexusProxyInstanceMapping(proxyInteropId);
                    await proxy.DisconnectAsync().ConfigureAwait(false);
                    return;
                }

                // Announced only after the proxy is in the map. A resolver that did not find it in
                // the map has therefore already connected its Replay.
                _synapseToPlexusProxyCreated.OnNext(proxy);
                Log.Info("Added Plexus proxy for Synapse connection {{{0}}}: {{{1}}}", synapseConnection,
                    proxy.PlexusConnectionDescriptor);
            }
            catch (Exception ex)
            {
                // Any proxy built before the failure is disposed. If the failure came before the
                // store, the proxy is neither stored nor announced, so resolvers for it keep
                // waiting.
                Log.Error(ex, "Error while creating Synapse to Plexus proxy");
                proxy?.Dispose();
            }
        }

        /// <summary>
        /// Follows the same sequence as CreateSynapseToPlexusProxySafeAsync, but the proxy identity
        /// is a new Synapse client identity and there is no broker id registration.
        /// </summary>
        private async Task CreatePlexusToSynapseSafeAsync(PlexusConnectionDescriptor plexusConnection, string synapseAppId)
        {
            PlexusToSynapseProxy proxy = null;
            try
            {
                // A new GUID string is used for each proxy, so two proxies for the same Plexus app
                // never share a Synapse instance id.
                var synapseInstanceId = Guid.NewGuid().ToString();
                Log.Info(
                    "Adding Synapse proxy for Plexus connection {{{0}}}: {1}, proxy app instanceid : {2}",
                    plexusConnection, synapseAppId, synapseInstanceId);
                var clientId = new ClientIdentity(new ApplicationReference(synapseAppId), synapseInstanceId);
                // Keyed by the Plexus app instance id, which is also the value used to unregister
                // it on disconnect and on the not-connected path.
                _interopAppInstancesRepository.RegisterPlexusToSynapseProxyInstanceMapping(plexusConnection.AppInstanceId, synapseInstanceId);
                proxy = new PlexusToSynapseProxy(plexusConnection, clientId, _messagingConnectionFactory, _messageTranslator, _synapseActionMap, _synapseMetadataDictionaryProvider, this);
                await proxy.ConnectAsync().ConfigureAwait(false);
                // Stored only if the connection is still listed, checked under both locks so a
                // disconnect either finds the stored proxy or is seen here.
                bool stillConnected;
                lock (_plexusToSynapseProxies)
                {
                    lock (_activePlexusConnections)
                    {
                        // Compares connection ids, matching how OnPlexusAppDisconnected removes
                        // entries.
                        stillConnected = _activePlexusConnections.TryGetValue(Tuple.Create(plexusConnection.AppInstanceId, plexusConnection.AppId), out var connections) &&
                                         connections.Any(x => x.ConnectionId.Equals(plexusConnection.ConnectionId));
                    }

                    if (stillConnected)
                    {
                        // Keyed by connection id, the same key that
                        // ResolvePlexusToSynapseProxyAsync and RemovePlexusToSynapseProxySafeAsync
                        // use.
                        _plexusToSynapseProxies[plexusConnection.ConnectionId] = proxy;
                    }
                }

                if (!stillConnected)
                {
                    Log.Info("Plexus connection removed while its Synapse proxy was connecting: {0}", plexusConnection);
                    _interopAppInstancesRepository.UnregisterPlexusToSynapseProxyInstanceMapping(plexusConnection.AppInstanceId);
                    // This path disposes the proxy synchronously, where the Synapse path awaits
                    // DisconnectAsync.
                    proxy.Dispose();
                    return;
                }

                _plexusToSynapseProxyCreated.OnNext(proxy);
                Log.Info("Added Synapse proxy for Plexus connection {{{0}}}: {{{1}}}", plexusConnection,
                    proxy.SynapseConnectionDescriptor);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error while creating Plexus proxy for Synapse proxy for {synapseAppId} using {plexusConnection}");
                proxy?.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds UniqueId values from the Hi and Lo halves in the event, for both the connection
        /// id and the app instance id.
        /// </summary>
        private static PlexusConnectionDescriptor ConvertConnectionDescriptor(
            AppConnectionDescriptor connectionDescriptor)
        {
            return new PlexusConnectionDescriptor(
                UniqueId.FromHiLo(
                    connectionDescriptor.ConnectionId.Hi,
                    connectionDescriptor.ConnectionId.Lo),
                connectionDescriptor.AppId,
                UniqueId.FromHiLo(
                    connectionDescriptor.AppInstanceId.Hi,
                    connectionDescriptor.AppInstanceId.Lo));
        }

        private static SynapseConnectionDescriptor ConvertConnectionDescriptor(
            AppConnectionDescriptorMessage1 connectionDescriptor)
        {
            // The Synapse connection id becomes the reference's Instance, which is what the
            // disconnect handler and the still-connected check compare.
            return new SynapseConnectionDescriptor(
                new ApplicationInstanceReference(new ApplicationReference(connectionDescriptor.ApplicationId),
                    connectionDescriptor.ConnectionId),
                connectionDescriptor.ApplicationInstanceId);
        }

        /// <summary>
        /// Disposes the four subjects first and the lifecycle subscriptions last. An event arriving
        /// in between reaches disposed subjects, and the Notify and Create methods catch and log
        /// what OnNext then throws.
        /// </summary>
        public void Dispose()
        {
            _synapseToPlexusProxyCreated?.Dispose();
            _plexusToSynapseProxyCreated?.Dispose();
            _synapseAppConnected?.Dispose();
            _plexusAppConnected?.Dispose();
            // Also disposes the injected ApplicationMap, action map and metadata provider, so this
            // repository owns their lifetime.
            ApplicationMap?.Dispose();
            _synapseActionMap?.Dispose();
            _synapseMetadataDictionaryProvider?.Dispose();
            _plexusAppLifecycleEventSubscription?.Dispose();
            _synapseLifecycleEventSubscription?.Dispose();
        }
    }
}
