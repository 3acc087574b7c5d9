/*
 * Hands out one connection per pair of local and remote application instances, all built over one
 * shared transport whose invocation stream carries traffic for every pair. A connection is made
 * either when local code calls ResolveConnection or when an invocation arrives for a pair with no
 * cached entry. Both paths go through CreateOrGetConnection, which caches the connection, feeds it
 * only its own pair's messages and announces it to the registered client handler. Opening
 * subscribes to the transport and to broker map changes. On a map change, connections whose remote
 * instance is no longer listed are disposed, and cache entries are removed when a connection's
 * Disconnected stream ends or faults.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Model.References;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.MultiMachine
{
    internal sealed class MultiMachineConnectionRouter : BaseCommunicationObject, IMultiMachineConnectionRouter, IMultiMachineServerHost
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineConnectionRouter>();

        private readonly IRemoteBrokersMap _remoteBrokersMap;
        private readonly IMultiMachineTransportFacade _transportFacade;

        /// <summary>
        /// Set by SetClientConnectionHandler and invoked for each newly created connection, but
        /// only while the router is Opened, so connections created earlier are cached without being
        /// announced.
        /// </summary>
        private Action<IConnection, IApplicationInstanceReference> _clientConnectionHandler;

        /// <summary>
        /// Keyed by (local source, remote target). Values are Lazy so that when two threads race in
        /// GetOrAdd, only the stored instance is ever evaluated and a pair gets a single connection
        /// context.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<IApplicationInstanceReference, IApplicationInstanceReference>, Lazy<MultiMachineConnectionContext>> _connections =
            new ConcurrentDictionary<Tuple<IApplicationInstanceReference, IApplicationInstanceReference>, Lazy<MultiMachineConnectionContext>>();

        /// <summary>
        /// Holds the subscriptions made in OnOpen; disposing it in OnClose ends both of them.
        /// </summary>
        private readonly CompositeDisposable _anchor = new CompositeDisposable();

        public MultiMachineConnectionRouter(IRemoteBrokersMap remoteBrokersMap, IMultiMachineTransportFacade transportFacade)
            : base(new Subject<CommunicationState>(), Log)
        {
            _remoteBrokersMap = remoteBrokersMap;
            _transportFacade = transportFacade;
        }

        /// <summary>
        /// Outgoing path: the caller's local instance becomes Item1 of the key and the remote
        /// instance becomes Item2, the same order in which incoming messages are keyed.
        /// </summary>
        public IConnection ResolveConnection(IApplicationInstanceReference localSource, IApplicationInstanceReference remoteTarget)
        {
            return CreateOrGetConnection(Tuple.Create(localSource, remoteTarget));
        }

        public void SetClientConnectionHandler(Action<IConnection, IApplicationInstanceReference> clientConnectionHandler)
        {
            _clientConnectionHandler = clientConnectionHandler;
        }

        protected override void OnOpen()
        {
            Log.InfoFormat("Multi-machine router is open");

            // Both broker-map events are reduced to Unit so they can be merged; either one
            // triggers a sweep of connections whose remote side is no longer known.
            var remoteBrokerListChanged = Observable
                .FromEvent<IRemoteBrokersMap>(x => _remoteBrokersMap.BrokerListChanged += x,
                                              x => _remoteBrokersMap.BrokerListChanged -= x)
                .Select(_ => Unit.Default);

            var remoteBrokerInfoChanged = Observable
                .FromEvent<Guid>(x => _remoteBrokersMap.BrokerInfoChanged += x,
                                 x => _remoteBrokersMap.BrokerInfoChanged -= x)
                .Select(_ => Unit.Default);

            _anchor.Add(
                remoteBrokerListChanged.Merge(remoteBrokerInfoChanged)
                                       .Subscribe(_ => FilterDisconnectedConnections()));

            // Incoming path: each invocation is keyed by (its target, its source), with the
            // receiver as the local side. For example, a message from instance B to instance A
            // gives key (A, B), the same key that ResolveConnection(A, B) uses.
            _anchor.Add(
                _transportFacade.Invocations
                                .Subscribe(x =>
                                           {

                                               Lazy<MultiMachineConnectionContext> connection;
                                               var applicationInstanceReference = x.Source;
                                               var target = x.Target;
                                               var key = Tuple.Create(target, applicationInstanceReference);
                                               // An existing connection already gets this message
                                               // through its own filtered subscription to
                                               // Invocations, so nothing more is done here.
                                               if (_connections.TryGetValue(key, out connection))
                                               {
                                                   return;
                                               }

                                               Log.InfoFormat("Creating incoming multi-machine connection for {0}", applicationInstanceReference);
                                               // The triggering message is passed in so that the
                                               // new connection receives it first, ahead of
                                               // anything it later reads from Invocations.
                                               CreateOrGetConnection(key,
                                                                     x);
                                           }));
        }

        protected override void OnClose()
        {
            Log.InfoFormat("Multi-machine router is closed");
            // Ends the broker-map and invocation subscriptions, so no further incoming connections
            // are created and no further sweeps run.
            _anchor.Dispose();
        }

        /// <summary>
        /// The params array lets the outgoing path pass no messages and the incoming path pass the
        /// one message that caused creation.
        /// </summary>
        private IConnection CreateOrGetConnection(Tuple<IApplicationInstanceReference, IApplicationInstanceReference> key, params MultiMachineInvocationMessage[] initialMessages)
        {
            var localSource = key.Item1;
            var remoteTarget = key.Item2;

            Log.InfoFormat("Trying to resolve connection {0}->{1}", localSource, remoteTarget);

            // The factory runs only when Value is read on the Lazy that GetOrAdd stored, so a
            // losing Lazy built by a concurrent caller never creates a connection or calls the
            // handler.
            var result = new Lazy<MultiMachineConnectionContext>(() =>
                                                                 {
                                                                     Lazy<MultiMachineConnectionContext> removed;

                                                                     // Initial messages are emitted first, then live
                                                                     // transport traffic. Only messages sent from
                                                                     // remoteTarget to localSource pass the filter, and
                                                                     // the connection sees just their payload bytes.
                                                                     var connectionInvocations =
                                                                         from m in initialMessages.ToObservable().Concat(_transportFacade.Invocations)
                                                                         where Equals(m.Target, localSource) && Equals(m.Source, remoteTarget)
                                                                         select m.Message;

                                                                     var connection = new MultiMachineConnectionContext(_transportFacade,
                                                                                                                        connectionInvocations,
                                                                                                                        localSource,
                                                                                                                        remoteTarget);

                                                                     Log.InfoFormat("{0} has been created", connection);
                                                                     // The handler is called inside the Lazy factory,
                                                                     // before the context is returned to any caller.
                                                                     HandleNewConnection(connection, remoteTarget);

                                                                     // When Disconnected completes or fails, the key is
                                                                     // removed so that a later resolve or incoming
                                                                     // message builds a fresh connection. The
                                                                     // subscription itself is not kept anywhere.
                                                                     connection.Disconnected.Subscribe(_ => { },
                                                                                                       exception =>
                                                                                                       {
                                                                                                           Log.InfoFormat("{0} disconnected due to exception", exception, connection);
                                                                                                           _connections.TryRemove(key,
                                                                                                                                  out removed);
                                                                                                       },
                                                                                                       () =>
                                                                                                       {
                                                                                                           Log.InfoFormat("{0} disconnected due to completion", connection);
                                                                                                           _connections.TryRemove(key,
                                                                                                                                  out removed);
                                                                                                       });
                                                                     return connection;
                                                                 });

            // Returns the cached connection when the key already exists; reading Value here is
            // what builds a newly added one.
            return _connections.GetOrAdd(key, result).Value;
        }

        private void HandleNewConnection(IConnection connection, IApplicationInstanceReference remoteTarget)
        {
            Log.DebugFormat("Multi-machine router has accepted a new client: {0}", connection);
            if (State == CommunicationState.Opened && _clientConnectionHandler != null)
            {
                _clientConnectionHandler(connection, remoteTarget);
            }
        }

        private void FilterDisconnectedConnections()
        {
            // The query works on a snapshot of the dictionary, so concurrent adds and removals
            // don't disturb it. Entries whose Lazy has not been evaluated are skipped, because
            // reading Value would create a connection only to dispose it.
            var disconnectedConnections = (from pair in _connections.ToArray()
                                           where pair.Value.IsValueCreated
                                           where !ContainsRemoteReference(pair.Key.Item2)
                                           select pair.Value.Value)
                                           .ToArray();

            foreach (var connection in disconnectedConnections)
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// A remote instance counts as present only if it names a broker, that broker is in the
        /// map, and the reference is either the default one or listed among the broker's connected
        /// apps. A false result here marks the connection for disposal.
        /// </summary>
        private bool ContainsRemoteReference(IApplicationInstanceReference instanceReference)
        {
            if (instanceReference.Broker == null)
            {
                return false;
            }

            IRemoteBrokerInfo remoteBrokerInfo;
            if (!_remoteBrokersMap.TryGetRemoteBroker(instanceReference.Broker.Id, out remoteBrokerInfo))
            {
                return false;
            }

            return instanceReference.IsDefault || remoteBrokerInfo.ConnectedApps.Contains(instanceReference);
        }
    }
}
