/*
 * Creates connected Synapse clients. Each Connect call is moved onto the thread pool, where it
 * builds an action host, a client identity and a SynapseClient, and initializes that client over a
 * messaging connection within a time limit. It then wraps the client in the config's
 * implementation type through reflection. Every instance and every connection shares the static
 * mappers, serializer and factories, and the static constructor reads the process-wide app
 * instance id once. On failure the partly built client is disposed and the error surfaces as the
 * caller's cancellation, a TimeoutException or a MessagingException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Internal;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
    public sealed class ConnectionFactory : IConnectionFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionFactory));
        
        /// <summary>
        /// Used by the single-argument constructor.
        /// </summary>
        private static readonly TimeSpan DefaultConnectTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Static field initializers run in textual order, so each mapper, serializer and factory
        /// must be declared before any initializer that receives it; moving one below its user
        /// would pass null to that user.
        /// </summary>
        private
            static readonly IMessageTypeMapper MessageTypeMapper
                = new MessageTypeMapper();
        private static readonly IActionTypeMapper ActionTypeMapper
            = new ActionTypeMapper(MessageTypeMapper);
        private static readonly IMessageSerializer MessageSerializer
            = new MessageSerializer();
        private static readonly IActionProxyFactory ActionProxyFactory
            = new ActionProxyFactory(MessageSerializer, MessageTypeMapper);
        private static readonly IHostedActionFactory HostedActionFactory
            = new HostedActionFactory(MessageSerializer, MessageTypeMapper);
        /// <summary>
        /// Stays null when reading the argument throws, so the parameterless Connect overload then
        /// passes a null app instance id.
        /// </summary>
        private static readonly string DefaultAppInstanceId;

        private readonly IMessagingConnectionFactory _messagingConnectionFactory;

        /// <summary>
        /// The exception is caught so that type initialization cannot fail; a throwing static
        /// constructor would make every later use of ConnectionFactory throw
        /// TypeInitializationException.
        /// </summary>
        static ConnectionFactory()
        {
            try
            {
                DefaultAppInstanceId = CommandLine.ReadApplicationInstanceIdArgumentValue();
            }
            catch(Exception exception)
            {
                Log.Error("Error while reading appInstanceId from command line",exception);
            }
            // Logs even when the id is null after a failed read.
            Log.InfoFormat("Using appInstanceId={0} for this process", DefaultAppInstanceId);
        }
        public ConnectionFactory(Endpoint endpoint)
            : this(endpoint, DefaultConnectTimeout)
        {
        }
        public ConnectionFactory(Endpoint endpoint, TimeSpan connectTimeout)
        {
            Endpoint = endpoint;
            ConnectTimeout = connectTimeout;

            // One messaging connection factory per ConnectionFactory, shared by all Connect calls
            // on it.
            _messagingConnectionFactory
                = new MessagingConnectionFactory(Endpoint);
        }

        public Endpoint Endpoint { get; }
        public TimeSpan ConnectTimeout { get; }

        public Task<TClient> Connect<TClient>(ClientConfig<TClient> config, CancellationToken cancellationToken = new CancellationToken())
            where TClient : ISynapseClient
        {
            // Falls back to the id read from the command line when the static constructor ran,
            // which may be null.
            return Connect(config, DefaultAppInstanceId, cancellationToken);
        }

        public Task<TClient> Connect<TClient>(ClientConfig<TClient> config, [CanBeNull] string appInstanceId,
            CancellationToken cancellationToken = new CancellationToken()) where TClient : ISynapseClient
        {
            // ConnectInternal is started through the thread pool with the caller's token, so the
            // setup work does not run on the caller's thread.
            return Task.Factory.RunOnThreadPool(() => ConnectInternal(config, appInstanceId, cancellationToken), cancellationToken);
        }

        private async Task<TClient> ConnectInternal<TClient>(ClientConfig<TClient> config, [CanBeNull] string appInstanceId, CancellationToken cancellationToken = new CancellationToken()) 
            where TClient : ISynapseClient
        {
            // Left null until construction succeeds, so the catch block disposes only a client
            // that actually exists.
            SynapseClient synapseClient = null;
            Log.DebugFormat("Client {{{0}}} connecting to endpoint '{1}' with appInstanceId={2}", config, Endpoint, appInstanceId);
            // The timeout source cancels after ConnectTimeout. Combining it with the caller's
            // token lets either one stop Initialize, and both sources are disposed when the method
            // exits.
            using (var timeoutSource = CancellationTokenHelpers.Timeout(ConnectTimeout))
            using (var combinedTokenSource = timeoutSource.Token.Combine(cancellationToken))
            {
                try
                {
                    var actionHost = new ActionHost(config.Options.ActionHost, HostedActionFactory);
                    var clientIdentity = new ClientIdentity(config.Options.Login, appInstanceId);
                    synapseClient = new SynapseClient(clientIdentity, actionHost, ActionProxyFactory, ActionTypeMapper);
                    await synapseClient.Initialize(_messagingConnectionFactory, combinedTokenSource.Token)
                        .ConfigureAwait(false);
                    // ImplementationType needs a constructor taking the SynapseClient, and the
                    // result must cast to TClient; a failure here lands in the catch block and
                    // becomes a MessagingException.
                    var client = (TClient) Activator.CreateInstance(config.Options.ImplementationType, synapseClient);
                    Log.InfoFormat("Client {{{0}}} connected to endpoint '{1}'", config, Endpoint);
                    return client;
                }
                catch (Exception exception)
                {
                    // Runs for every failure, including activation or cast errors after a
                    // successful Initialize.
                    synapseClient?.Dispose();
                    if (exception is OperationCanceledException)
                    {
                        // The caller's token is checked first, so if both the caller and the
                        // timeout fired, the caller's OperationCanceledException is rethrown
                        // unchanged.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            Log.Error(exception);
                            throw;
                        }
                        // Only the timeout fired, so the cancellation is reported as a
                        // TimeoutException with the original as inner exception.
                        if (timeoutSource.Token.IsCancellationRequested)
                        {
                            var originalMessage = $"Timeout occurred while trying to connect to Synapse endpoint '{Endpoint}' as {config.Options.Login}";
                            var timeoutException =  new TimeoutException(originalMessage, exception);
                            Log.Error(timeoutException);
                            throw timeoutException;
                        }
                    }
                    // Reached by any non-cancellation error, and by a cancellation that neither
                    // token requested; the original exception is kept as inner.
                    var synapseException =  new MessagingException($"Exception occurred while connecting to Synapse endpoint '{Endpoint}' as '{config.Options.Login}'", exception);
                    Log.Error(synapseException);
                    throw synapseException;
                }
            }
        }
    }
}
