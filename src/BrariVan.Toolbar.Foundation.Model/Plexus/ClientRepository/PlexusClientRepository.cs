/*
 * Keeps one connected Plexus client per registered client type alive against the broker. Factories
 * are added first. Run then starts a loop per factory that creates a client, connects it,
 * publishes it in the running-client map and the connection subject, and waits for it to complete.
 * The loop reconnects until shutdown, until the broker stops, or until the circuit breaker says to
 * stop. Callers read clients by type synchronously, by awaiting the next connection, or as a
 * stream. A connect failure ends its loop with an error, and Run faults once every loop has ended.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Plexus;
using Plexus.Interop;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository
{
    internal class PlexusClientRepository : IPlexusClientRepository
    {
        private static readonly ILogger Log = LogManager.GetLogger<PlexusClientRepository>();

        private readonly string _brokerWorkingDir;
        private readonly IToolbarContext _toolbarContext;
        private readonly IInteropBrokerLauncher _brokerLauncher;
        private readonly IPlexusClientDisconnectedEventReporter _plexusClientDisconnectedEventReporter;
        private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;
        private readonly IInteropConnectionSettingsProvider _interopConnectionSettingsProvider;

        /// <summary>
        /// Holds one entry per AddClientFactory call: the client type used as the key in
        /// _runningClients, the app instance id, and the factory. It is a plain list, so all
        /// additions must happen before Run.
        /// </summary>
        private readonly List<Tuple<Type, UniqueId, IPlexusApiClientFactory<IClient>>> _factories = new List<Tuple<Type, UniqueId, IPlexusApiClientFactory<IClient>>>();
        /// <summary>
        /// An entry exists only between a successful connect and the end of that client's
        /// Completion wait.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IClient> _runningClients = new ConcurrentDictionary<Type, IClient>();
        /// <summary>
        /// A later factory with the same ClientAppId overwrites the earlier entry.
        /// </summary>
        private readonly Dictionary<string, UniqueId> _clientsAppInstanceIds = new Dictionary<string, UniqueId>();
        /// <summary>
        /// Emits every client right after it connects and is stored, reconnections included. It is
        /// completed when Run ends, which releases pending GetClientAsync waits with default(T).
        /// </summary>
        private readonly Subject<IClient> _clientConnections = new Subject<IClient>();


        public PlexusClientRepository(string brokerWorkingDir,
            IToolbarContext toolbarContext,
            IInteropBrokerLauncher brokerLauncher,
            IPlexusClientDisconnectedEventReporter plexusClientDisconnectedEventReporter,
            IInteropAppInstancesRepository interopAppInstancesRepository,
            IInteropConnectionSettingsProvider interopConnectionSettingsProvider)
        {
            _brokerWorkingDir = brokerWorkingDir;
            _toolbarContext = toolbarContext;
            _brokerLauncher = brokerLauncher;
            _plexusClientDisconnectedEventReporter = plexusClientDisconnectedEventReporter;
            _interopAppInstancesRepository = interopAppInstancesRepository;
            _interopConnectionSettingsProvider = interopConnectionSettingsProvider;
        }

        public void AddClientFactory<T>(IPlexusApiClientFactory<T> clientFactory)
            where T : IClient
        {
            // ToolbarPlexusInstanceId is read from settings on each call and registered with the
            // app-instances repository once per factory.
            var appInstanceId = _interopConnectionSettingsProvider.ToolbarPlexusInstanceId;
            Log.Info($"Used {appInstanceId} AppInstanceId for {clientFactory.ClientAppId} clients ({typeof(T).Name})");
            _interopAppInstancesRepository.RegisterToolbarPLexusInteropInstanceId(appInstanceId);
            // RunClient stores the connected client under typeof(T), so GetClient must be asked
            // with the same T.
            _factories.Add(Tuple.Create(typeof(T), appInstanceId, (IPlexusApiClientFactory<IClient>) clientFactory));
            _clientsAppInstanceIds[clientFactory.ClientAppId] = appInstanceId;
        }

        public async Task Run()
        {
            try
            {
                // Task.WhenAll waits for every client loop to end. If one loop faults, the others
                // still run to their end before the exception surfaces here.
                await Task.WhenAll(_factories.Select(t => RunClient(t.Item1, t.Item2, t.Item3)));
                _clientConnections.OnCompleted();
                Log.Info("All plexus clients completed");
            }
            catch (Exception e)
            {
                Log.Error(e, "Error occured during plexus clients launch");
                // The subject is completed on failure too, so GetClientAsync waiters and
                // observable subscribers are released instead of hanging.
                _clientConnections.OnCompleted();
                throw;
            }
        }

        private async Task RunClient(Type clientType, UniqueId appInstanceId, IPlexusApiClientFactory<IClient> clientFactory)
        {
            // Each loop has its own breaker and attempt counter, so reconnection limits apply to
            // each client type separately.
            var circuitBreaker = new ClientReconnectionCircuitBreaker();
            int reconnectionAttempt = 0;

            while (!_toolbarContext.IsShuttingDown)
            {
                // A new client object is created for every connection attempt, using the shared
                // app instance id and the broker working directory.
                var client = clientFactory.Create(builder => builder
                    .WithAppInstanceId(appInstanceId)
                    .WithBrokerWorkingDir(_brokerWorkingDir));
                Log.Info("Created client " + FormatClient(client));

                var stopWatch = new Stopwatch();
                DateTimeOffset connectionTime;
                TimeSpan clientLifeSpan;
                try
                {
                    Log.Info("Launching connection for client " + FormatClient(client));
                    // A connect failure is logged and rethrown, which ends this loop without a
                    // retry. connectionTime and the stopwatch are set only after a successful
                    // connect.
                    await client.ConnectAsync();
                    connectionTime = DateTimeOffset.UtcNow;
                    stopWatch.Start();
                    Log.Info("Client " + FormatClient(client) + " successfully connected");
                }
                catch (Exception e)
                {
                    Log.Warn(e, "Caught exception during client connection " + FormatClient(client));
                    throw;
                }
                // The client is stored before it is published, so a subscriber reacting to OnNext
                // can already find it through GetClient.
                _runningClients[clientType] = client;
                _clientConnections.OnNext(client);

                try
                {
                    // A fault in Completion is only logged, so the loop can still decide whether
                    // to reconnect.
                    await client.Completion;
                    Log.Info($"Client {FormatClient(client)} completed successfully after {stopWatch.Elapsed} (connected at {connectionTime})");
                }
                catch (Exception e)
                {
                    if (_toolbarContext.IsShuttingDown)
                    {
                        Log.Warn(e, $"Caught exception on shutdown during waiting completion of {FormatClient(client)} client after {stopWatch.Elapsed} (connected at {connectionTime})");
                    }
                    else
                    {
                        Log.Warn(e, $"Caught exception during waiting completion of {FormatClient(client)} client after {stopWatch.Elapsed} (connected at {connectionTime})");
                    }
                }

                // The client is removed before the shutdown and broker checks, so callers stop
                // receiving a finished client. The lifespan is measured from connect to
                // completion.
                _runningClients.TryRemove(clientType, out client);
                clientLifeSpan = stopWatch.Elapsed;

                if (_toolbarContext.IsShuttingDown)
                {
                    Log.Info("Toolbar is shutting down. Client " + FormatClient(client) + " won't be reconnected");
                    break;
                }

                // Reconnection happens only while the broker process runs; otherwise the loop ends
                // without reporting the disconnect.
                if (!_brokerLauncher.IsBrokerRunning)
                {
                    Log.Info("Plexus Broker process is not running. Client " + FormatClient(client) + " won't be reconnected");
                    break;
                }

                // The disconnect is reported before the counter grows, so the first disconnect
                // carries 0 and the third carries 2.
                _plexusClientDisconnectedEventReporter.ReportClientDisconnected(client, connectionTime, clientLifeSpan, reconnectionAttempt);
                reconnectionAttempt++;

                // The breaker sees the connect time and lifespan of the client that just ended. If
                // it does not break, the loop goes back to creating a new client.
                if (circuitBreaker.ShouldBreak(connectionTime, clientLifeSpan, client))
                {
                    break;
                }
            }

            Log.Info("Run task for client " + clientType.Name + " completed");
        }

        public IEnumerable<IClient> GetRunningClients()
        {
            // ConcurrentDictionary.Values returns a snapshot of the clients connected at call
            // time.
            return _runningClients.Values;
        }

        public T GetClient<T>() where T : IClient
        {
            IClient client;
            if (_runningClients.TryGetValue(typeof(T), out client))
            {
                return (T)client;
            }

            // Throws instead of waiting when no client of this type is connected, for example
            // during a reconnect gap. The message lists the clients that are connected.
            throw new Exception("There is no running plexus client of " + typeof(T).Name + " type. Available clients: " + string.Join(", ", GetRunningClients().Select(FormatClient)));
        }
        
        /// <summary>
        /// Returns the stored client if there is one; otherwise it waits for the next connection of
        /// type T. If the subject completes first, or has already completed, the result is
        /// default(T).
        /// </summary>
        public async Task<T> GetClientAsync<T>() where T : IClient
        {
            if (_runningClients.TryGetValue(typeof(T), out var client))
            {
                return (T)client;
            }

            // Subscribes before looking again, so a client published in between is not missed.
            var nextConnection = _clientConnections.OfType<T>().FirstOrDefaultAsync().ToTask();
            if (_runningClients.TryGetValue(typeof(T), out client))
            {
                return (T)client;
            }

            var clientConnection = await nextConnection;
            return clientConnection;
        }
        
        /// <summary>
        /// A client stored but not yet emitted by the subject would otherwise appear twice;
        /// DistinctUntilChanged drops the repeat. With no connected client, only future connections
        /// are seen.
        /// </summary>
        public IObservable<T> GetClientObservable<T>() where T : IClient
        {
            var clientConnections = _clientConnections.OfType<T>();
            if (_runningClients.TryGetValue(typeof(T), out var client))
            {
                return Observable.Return((T)client).Merge(clientConnections).DistinctUntilChanged();
            }

            return clientConnections;
        }

        /// <summary>
        /// Returns true when appId matches the ClientAppId of a registered factory, giving that
        /// factory's app instance id. The lookup uses the default comparer, so it is
        /// case-sensitive.
        /// </summary>
        public bool IsToolbarInternalClient(string appId, out UniqueId appInstanceId)
        {
            return _clientsAppInstanceIds.TryGetValue(appId, out appInstanceId);
        }

        private static string FormatClient(IClient client)
        {
            return $"{client.ApplicationId} (AppInstanceId: {client.ApplicationInstanceId}, ConnectionId: {client.ConnectionId}, Type: {client.GetType().Name})";
        }
    }
}
