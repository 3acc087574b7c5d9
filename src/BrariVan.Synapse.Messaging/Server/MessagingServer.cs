/*
 * Assembles and runs the message broker. The constructor wires all the models, processors,
 * pipelines and the orchestration together once, passing a shared metadata model and a shared
 * timeout manager into many of them. Start moves the state switch to Connected, starts the
 * orchestration, and then begins discovery on the thread pool without waiting for it. Stop only
 * disconnects discovery. Dispose tears the server down: first both main processors, then the
 * orchestration, then the state switch, then the timeout manager.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Model.Discovery;
using BrariVan.Synapse.Messaging.Server.Model.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Streaming;
using BrariVan.Synapse.Messaging.Server.MultiMachine;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Timers;
using BrariVan.Synapse.Transport;

using JetBrains.Annotations;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server
{
    /// <summary>
    /// Represents the main class which represents the message broker.
    /// </summary>
    public sealed class MessagingServer : IMessagingServer
    {
        private static readonly ILog Logger = LogManager.GetLogger<MessagingServer>();

        /// <summary>
        /// Used by Start to log the endpoint it listens on, and passed to the orchestration, which
        /// is given the same instance.
        /// </summary>
        private readonly IServerHost _host;

        /// <summary>
        /// Represents the component responsible for the correctness of the complex workflows, which includes boostrapping, the negotiation, etc.
        /// </summary>
        [NotNull]
        private readonly IOrchestration _orchestration;

        /// <summary>
        /// Maintains the server communication state consistency.
        /// </summary>
        [NotNull]
        private readonly MessagingServerCommunicationStateSwitch _serverState;

        /// <summary>
        /// Handed to the single ProcessorPipeline built by CreateProcessorsPipelines and also
        /// disposed directly in Dispose.
        /// </summary>
        [NotNull]
        [SuppressMessage("Usage", "CA2213:Disposable fields should be disposed", Justification = "Distributed ownership.")]
        private readonly MainProcessor _mainProcessor;

        /// <summary>
        /// Same role as _mainProcessor, but it feeds the MultiMachineProcessorPipeline given to the
        /// orchestration, so multi-machine traffic is processed apart from normal connections.
        /// </summary>
        [NotNull]
        [SuppressMessage("Usage", "CA2213:Disposable fields should be disposed", Justification = "Distributed ownership.")]
        private readonly MainProcessor _mainProcessorForMultiMachine;

        /// <summary>
        /// Connected in Start and disconnected in Stop, both on the thread pool, and in each case
        /// its exceptions are logged rather than thrown.
        /// </summary>
        [NotNull]
        private readonly IDiscoveryManager _discoveryManager;

        /// <summary>
        /// Shared by the invocation model, the streaming model, the authentication processor and
        /// the handshake processor, and disposed last in Dispose.
        /// </summary>
        [NotNull]
        private readonly TimeoutManager _timeoutManager = new TimeoutManager();

        /// <summary>
        /// Initializes a new instance of the <see cref="MessagingServer"/> class.
        /// </summary>
        /// <param name="host"> The host. </param>
        /// <param name="settings"> The settings. </param>
        /// <param name="environment"> The environment. </param>
        /// <param name="taskScheduler"> The application scheduler which allow to bind execution to the logical thread; it is some analog of SynchronizationContext except the thread affinity. </param>
        public MessagingServer([NotNull] IServerHost host, [NotNull] IMessagingServerSettings settings, [NotNull] IEnvironment environment, [NotNull] TaskScheduler taskScheduler)
        {
            _host = host;

            // One instance is shared by the consistency, discovery, authentication, invocation,
            // streaming and server models and by both main processors, so they all see the same
            // metadata.
            IMetadataModel metadataModel = new MetadataModel(environment.MetadataSetProvider);

            IConsistencyModel consistencyModel = new ConsistencyModel(metadataModel);

            var localBrokerMap = new LocalBrokerMap(environment.IdentityProvider, environment.ApplicationControl);

            // The same map reaches the connection router directly, and reaches the discovery model
            // through _discoveryManager.RemoteBrokersMap.
            var remoteBrokersMap = new RemoteBrokersMap();

            // Each call creates a new TimeoutManager, so the discovery manager's timeouts are kept
            // apart from _timeoutManager.
            Func<ITimeoutManager> timeoutManagerFactory = () => new TimeoutManager();

            // Shared by the discovery transport and the connection router, so discovery messages
            // and routed connections both go through the environment's multi-machine transport.
            var transportFacade = new MultiMachineTransportFacade(environment.IdentityProvider, environment.MultiMachineTransport);

            var discoveryTransport = new DefaultDiscoveryTransport(transportFacade);

            _discoveryManager = new DiscoveryManager(localBrokerMap, discoveryTransport, remoteBrokersMap, timeoutManagerFactory, metadataModel, environment.ApplicationControl);

            // The heartbeat period comes from settings.HeartbeatIntervalMs; only the connectivity
            // model receives this controller.
            IHeartbeatController heartbeaterController = new HeartbeatController(new TimeService(), settings.HeartbeatIntervalMs);

            // Connectivity events go to two listeners: the environment's event listener and the
            // local broker map.
            IConnectivityModel connectivityModel = new ConnectivityModel(environment.IdentityProvider, heartbeaterController, new IEventListener[] { environment.EventListener, localBrokerMap });

            var authenticationModel = new AuthenticationModel(metadataModel);

            IConnectionManager connectionManager = new ConnectionManager();

            var connectionRouter = new MultiMachineConnectionRouter(remoteBrokersMap, transportFacade);

            IApplicationControlModel applicationControlModel = new ApplicationControlModel(connectionRouter, environment.IdentityProvider, environment.ApplicationControl, connectivityModel, consistencyModel);

            IRequestModel requestModel = new RequestModel(environment.EventListener);

            IInvocationModel invocationModel = new InvocationModel(taskScheduler, metadataModel, consistencyModel, settings, _timeoutManager, applicationControlModel, requestModel);

            IStreamingModel streamingModule = new StreamingModel(settings, applicationControlModel, consistencyModel, requestModel, metadataModel, _timeoutManager, taskScheduler);

            IDiscoveryModel discoveryModel = new DiscoveryModel(environment.IdentityProvider, taskScheduler, metadataModel, connectivityModel, settings, environment.ApplicationControl, _discoveryManager.RemoteBrokersMap);

            var serverModel = new ServerModel(authenticationModel, invocationModel, streamingModule, discoveryModel, connectivityModel, requestModel, metadataModel);

            // which would be used in case of 'normal connection'
            _mainProcessor = new MainProcessor(metadataModel);

            // ... and here is one for multi-machine case
            _mainProcessorForMultiMachine = new MainProcessor(metadataModel);

            IAuthenticationProcessor authenticationProcessor = new AuthenticationProcessor(settings, _timeoutManager, taskScheduler, connectivityModel);

            IProcessorPipeline[] processorPipelines = CreateProcessorsPipelines(connectivityModel, authenticationProcessor, _mainProcessor);

            // Only the V1 handshake pipeline is wired here, and its processor shares
            // _timeoutManager and taskScheduler with the other processors.
            IHandshakePipeline handshakePipeline = new Protocol.Invariant.Handshake.V1.HandshakePipeline(new HandshakeProcessor(connectionManager, settings, _timeoutManager, taskScheduler));

            IModelRequestHandler modelRequestHandler = new ModelRequestHandler(serverModel);

            // The normal pipelines, the multi-machine pipeline and the handshake pipeline all
            // converge here, together with the host and the connection router.
            _orchestration = new Model.Orchestration(host, connectionRouter, connectionManager, requestModel, modelRequestHandler, handshakePipeline, processorPipelines, new MultiMachineProcessorPipeline(connectivityModel, _mainProcessorForMultiMachine), taskScheduler);

            // A new switch starts in Created, so the first Start is the one allowed move to
            // Connected.
            _serverState = new MessagingServerCommunicationStateSwitch();

            Logger.Debug("MessagingServer instance created");
        }

        /// <summary>
        /// Starts the server
        /// </summary>
        public void Start()
        {
            // Done before the orchestration starts: if the server is not in Created, this throws
            // and the orchestration is not started again.
            _serverState.MoveConnected();

            _orchestration.Start();

            Logger.InfoFormat("MessagingServer is online on endpoint {0}", _host.EndPoint);

            // Fire-and-forget, so Start returns before discovery has connected; a failure is only
            // logged under "Exception in discovery manager".
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _discoveryManager.Connect()), Logger, "Exception in discovery manager");
        }

        /// <summary>
        /// Stop rhe server
        /// </summary>
        /// <returns> The task which is resolved when the method completes. </returns>
        public async Task Stop()
        {
            // Failures in Disconnect are logged and swallowed, so the returned task completes
            // normally; the server state is left unchanged.
            await TaskHelper.LogAndIgnoreExceptions(TaskHelper.ScheduleOnThreadPool(() => _discoveryManager.Disconnect()), Logger, "Exception while stopping discovery manager");
        }

        /// <summary>
        /// Stops the server and clears all pending operations
        /// </summary>
        /// <exception cref="SynapseException"> Any problem while stopping the server </exception>
        public void Dispose()
        {
            // Once the switch reports Disposed, a repeated Dispose returns here without touching
            // any component again.
            if (_serverState.CurrentState == MessagingServerCommunicationState.Disposed)
            {
                return;
            }

            // Any exception passed to the error callback is logged as a warning, not rethrown from
            // Dispose.
            SafeCall.Invoke(
                () =>
                {
                    _mainProcessor.Dispose();

                    _mainProcessorForMultiMachine.Dispose();

                    _orchestration.Dispose();

                    // Disposed after the components, so CurrentState turns Disposed only once
                    // teardown has reached this point.
                    _serverState.Dispose();

                    _timeoutManager.Dispose();

                    Logger.Debug("MessagingServer was disposed.");
                },
                ex => { Logger.WarnFormat("Exception on the server shutdown path", ex); });
        }

        /// <summary>
        /// Builds an array with exactly one ProcessorPipeline, which combines connectivity,
        /// authentication and the normal main processor.
        /// </summary>
        [NotNull]
        private static IProcessorPipeline[] CreateProcessorsPipelines(IConnectivityModel connectivityModel, IAuthenticationProcessor authenticationProcessor, IMainProcessor mainProcessor)
        {
            return new IProcessorPipeline[] { new ProcessorPipeline(connectivityModel, authenticationProcessor, mainProcessor) };
        }
    }
}
