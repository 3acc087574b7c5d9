/*
 * Creates connected Synapse clients for one endpoint. Connect moves the work to the thread pool,
 * where ConnectInternal builds an action host, a client identity and an internal SynapseClient. It
 * initializes that client through a messaging connection factory made from the endpoint id, then
 * wraps it in the configured implementation type. The mappers, serializer and proxy factories are
 * static, so every instance shares them. Initialization runs under a token fired by the caller or
 * by ConnectTimeout, and each failure becomes a rethrown cancellation, a TimeoutException or a
 * MessagingException.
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
using Nito.AsyncEx.Synchronous;
using ActionHost = BrariVan.Synapse.Client.Internal.ActionHost;

namespace BrariVan.Synapse.Client
{
	internal sealed class ConnectionFactory : IConnectionFactory
	{
		private static readonly ILog                      Log               = LogManager.GetLogger(typeof(ConnectionFactory));
		private static readonly TimeSpan                  DefaultConnectTimeout = TimeSpan.FromSeconds(5);
		private static readonly IMessageTypeMapper        MessageTypeMapper = new MessageTypeMapper();
		private static readonly IActionTypeMapper         ActionTypeMapper  = new ActionTypeMapper(MessageTypeMapper);
		private static readonly IMessageSerializer        MessageSerializer = new MessageSerializer();
		private static readonly IActionProxyFactory        ActionProxyFactory     = new ActionProxyFactory(MessageSerializer, MessageTypeMapper);
		private static readonly IHostedActionFactory        HostedActionFactory     = new HostedActionFactory(MessageSerializer, MessageTypeMapper);
		/// <summary>
		/// Set once by the static constructor. It stays null if reading the command line throws,
		/// and the shorter Connect overload then passes that null on.
		/// </summary>
		private static readonly string                    DefaultAppInstanceId;

		private readonly IMessagingConnectionFactory _messagingConnectionFactory;


		/// <summary>
		/// A failure to read the id is logged, not thrown, so the type still initializes and the
		/// info line is written either way.
		/// </summary>
		static ConnectionFactory()
		{
			try
			{
				DefaultAppInstanceId = CommandLine.ReadApplicationInstanceIdArgumentValue();
			}
			catch  (Exception ex)
			{
				Log.Error("Error while reading appInstanceId from command line", ex);
			}

			Log.InfoFormat("Using appInstanceId={0} for this process", DefaultAppInstanceId);
		}

		public ConnectionFactory(Endpoint endpoint, TimeSpan connectTimeout)
		{
			if (endpoint == null) throw new ArgumentNullException("endpoint", "[NullGuard] endpoint is null.");
			
			Endpoint              = endpoint;
			ConnectTimeout        = connectTimeout;
			
			_messagingConnectionFactory = new MessagingConnectionFactory((string)Endpoint);
		}

		[NotNull]
		public Endpoint Endpoint { get; }

		public TimeSpan      ConnectTimeout   { get; }

		public Task< TClient > Connect< TClient >([NotNull] ClientConfig< TClient > config, CancellationToken cancellationToken = default(CancellationToken)) where TClient : ISynapseClient
		{
			if (config == null) throw new ArgumentNullException("config", "[NullGuard] config is null.");
			return Connect(config, DefaultAppInstanceId, cancellationToken);
		}

		public Task< TClient > Connect< TClient >([NotNull] ClientConfig< TClient > config, string appInstanceId, CancellationToken cancellationToken = default(CancellationToken)) where TClient : ISynapseClient
		{
			if (config == null) throw new ArgumentNullException("config", "[NullGuard] config is null.");
			return Task.Factory.RunOnThreadPool(() =>
					ConnectInternal(config, appInstanceId, cancellationToken), cancellationToken);
		}

		private async Task< TClient > ConnectInternal< TClient >(ClientConfig< TClient > config, string appInstanceId, CancellationToken cancellationToken = default(CancellationToken)) where TClient : ISynapseClient
		{
			Internal.SynapseClient synapseClient = null;
			Log.DebugFormat("Client {{{0}}} connecting to endpoint '{1}' with appInstanceId={2}", config, Endpoint, appInstanceId);

			// One token cancels after ConnectTimeout, and the other fires when it or the caller's
			// token does. Only the combined one reaches Initialize, so the catch block has to
			// check each source itself.
			using (var timeoutToken = CancellationTokenHelpers.Timeout(ConnectTimeout))
			using (var combinedToken = timeoutToken.Token.Combine(cancellationToken))
			{
				try
				{
					var actionHost = new Internal.ActionHost(config.Options.ActionHost, HostedActionFactory);
					
					var clientIdentity = new ClientIdentity(config.Options.Login, appInstanceId);
					synapseClient = new Internal.SynapseClient(clientIdentity, actionHost, ActionProxyFactory, ActionTypeMapper);
					await synapseClient.Initialize(_messagingConnectionFactory, combinedToken.Token).ConfigureAwait(false);

					// The implementation type needs a constructor taking the internal client and
					// must cast to TClient. A failed cast is caught below and wrapped in a
					// MessagingException.
					var client    = (TClient)Activator.CreateInstance(config.Options.ImplementationType, synapseClient); 
					
					Log.InfoFormat("Client {{{0}}} connected to endpoint '{1}'", config, Endpoint);
					return client;
				}
				catch (Exception ex)
				{
					// Null if the failure came before the client existed; otherwise the partly
					// initialized client is disposed before anything is rethrown.
					synapseClient?.Dispose();

					if (ex is OperationCanceledException)
					{
						// The caller's token is checked first, so when both sources have fired the
						// caller sees its own cancellation, not a timeout.
						if (cancellationToken.IsCancellationRequested)
						{
							Log.Error(ex);
							throw;
						}
						
						if (timeoutToken.Token.IsCancellationRequested)
						{
							var wrapper = new TimeoutException(string.Format("Timeout occurred while trying to connect to Synapse endpoint '{0}' as {1}", Endpoint, config.Options.Login), ex);
							Log.Error(wrapper);
							throw wrapper;	
						}
					}

					// Every other failure lands here, including a cancellation whose source is
					// neither token.
					var wrapped = new MessagingException(string.Format("Exception occurred while connecting to Synapse endpoint '{0}' as '{1}'", Endpoint, config.Options.Login), ex);
					Log.Error(wrapped);
					throw wrapped;	
				}
			}
		}
	}
}
