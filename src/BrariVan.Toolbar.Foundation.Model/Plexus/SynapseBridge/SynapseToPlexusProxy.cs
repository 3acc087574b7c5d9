/*
 * Presents one Synapse application instance to the Plexus broker as a Plexus client, so Plexus
 * consumers can call it. ConnectAsync must run first: it finds the Plexus application in the
 * registry, registers a byte-array handler for every method of every provided service, connects,
 * and records the resulting ids. Each incoming call maps the Plexus service and method to a
 * Synapse action and resolves the calling connection's own proxy to get its Synapse client. It
 * then translates the request, invokes the action on the Synapse instance this proxy stands for,
 * and translates each reply back to Plexus bytes.
 */
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model;
using BrariVan.Synapse.Model.References;
using MessageReference = BrariVan.Synapse.Client.MessageReference;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;
using Plexus.Interop.Metamodel;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
	/// <summary>
	/// Should be thread-safe.
	/// </summary>
	sealed class SynapseToPlexusProxy : IDisposable
	{
		private static readonly ILogger Log = LogManager.GetLogger<SynapseToPlexusProxy>();

		public SynapseToPlexusProxy(IClientFactory clientFactory, IRegistryProvider registryProvider,
            SynapseActionMap synapseActionMap, SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider,
            MessageTranslator messageTranslator,
            IInteropBrokerDirectoryProvider interopBrokerDirectoryProvider, IProxyConnectionRepository proxyConnectionRepository, string plexusAppId,
            SynapseConnectionDescriptor synapseConnectionDescriptor, UniqueId proxyAppInteropInstanceId)
		{
			_clientFactory = clientFactory;
			_registryProvider = registryProvider;
		    _proxyConnectionRepository = proxyConnectionRepository;
		    _plexusAppId = plexusAppId;
		    SynapseConnectionDescriptor = synapseConnectionDescriptor;
			_interopBrokerDirectoryProvider = interopBrokerDirectoryProvider;
			_proxyConnectionRepository = proxyConnectionRepository;
            _synapseActionMap = synapseActionMap;
            _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
            _messageTranslator = messageTranslator;
		    ProxyAppInteropInstanceId = proxyAppInteropInstanceId;
		}

		/// <summary>
		/// Null until ConnectAsync finishes connecting; after that it holds the connection,
		/// application and instance ids that the connected client reports.
		/// </summary>
		public PlexusConnectionDescriptor PlexusConnectionDescriptor { get; private set; }

		public SynapseConnectionDescriptor SynapseConnectionDescriptor { get; }

		/// <summary>
		/// Assigned before the connect attempt, so after a failed ConnectAsync it is non-null while
		/// PlexusConnectionDescriptor stays null. DisconnectAsync and Dispose act on it either way.
		/// </summary>
		public IClient Client { get; private set; }

		/// <summary>
		/// Supplied by the caller and passed to the client options as the instance id, so it is
		/// known before any connection exists.
		/// </summary>
		public UniqueId ProxyAppInteropInstanceId { get; }

		public async Task ConnectAsync()
		{
			// Reads the registry's current snapshot at connect time. An unknown Plexus id is
			// logged and fails the connect with InvalidOperationException before any client is
			// created.
			if (!_registryProvider.Current.Applications.TryGetValue(_plexusAppId, out var application))
			{
				Log.Error("Cannot find application by plexus id: " + _plexusAppId);
				throw new InvalidOperationException("Cannot find application by plexus id: " + _plexusAppId);
			}

            // The byte marshaller keeps payloads as raw byte arrays. All conversion between Plexus
            // and Synapse message formats happens in the handlers, through the message translator.
            var builder = new ClientOptionsBuilder()
                .WithDefaultConfiguration()
                .WithMarshaller(new ByteMarshallerProvider())
                .WithBrokerWorkingDir(_interopBrokerDirectoryProvider.WorkingDir)
                .WithApplicationId(_plexusAppId)
                .WithAppInstanceId(ProxyAppInteropInstanceId);

			foreach (var providedService in application.ProvidedServices)
			{
				var psvc = providedService;
				// A service with an alias is registered under that alias; otherwise it is
				// registered under its service id alone. In both cases ConfigureService adds that
				// service's methods.
				if (providedService.Alias.HasValue)
				{
					builder = builder.WithProvidedService(providedService.Service.Id, providedService.Alias.Value, b => ConfigureService(b, psvc));
				}
				else
				{
					builder = builder.WithProvidedService(providedService.Service.Id, b => ConfigureService(b, psvc));
				}	
			}

			var options = builder.Build();

			Client = _clientFactory.Create(options);

			await Client.ConnectAsync().ConfigureAwait(false);
			PlexusConnectionDescriptor = new PlexusConnectionDescriptor(Client.ConnectionId, Client.ApplicationId, Client.ApplicationInstanceId);
        }

		/// <summary>
		/// Registers each method by name with a handler that captures its own method definition,
		/// because the foreach variable is fresh on each iteration. Unary and server-streaming
		/// methods are supported; any other method type throws ArgumentOutOfRangeException from
		/// this configuration callback.
		/// </summary>
		private ProvidedServiceDefinition.Builder ConfigureService(ProvidedServiceDefinition.Builder builder, IProvidedService providedService)
		{
			foreach (var method in providedService.Methods.Values)
			{
				switch (method.Method.Type)
				{
					case global::Plexus.Interop.Metamodel.MethodType.Unary:
                        var unaryMethodHandler = new UnaryMethodHandler<byte[], byte[]>((request, context) => OnUnaryMethodCallAsync(request, context, method));
						builder = builder.WithUnaryMethod<byte[], byte[]>(method.Method.Name, unaryMethodHandler);
						break;

					case global::Plexus.Interop.Metamodel.MethodType.ServerStreaming:
					    var serverStreamingMethodHandler = new ServerStreamingMethodHandler<byte[], byte[]>((request, responseStream, context) => OnServerStreamingMethodCallAsync(request, responseStream, context, method));
						builder = builder.WithServerStreamingMethod<byte[], byte[]>(method.Method.Name, serverStreamingMethodHandler);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return builder;
		}

		/// <summary>
		/// Completes once the Synapse stream has completed and every forwarded response has been
		/// written. A failed mapping or metadata lookup throws before anything is sent to Synapse.
		/// </summary>
		private async Task OnServerStreamingMethodCallAsync(byte[] request, IWritableChannel<byte[]> responseStream, MethodCallContext context, IProvidedMethod providedMethod)
		{
			Log.Info("Server streaming method called: {0}.{1}", providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name);

			// The lookup uses the service id, not the alias, so aliased registrations of one
			// service map to the same action.
			if (!_synapseActionMap.TryGetByPlexusName(providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name, out var action))
			{
				throw new InvalidOperationException("Cannot map Plexus method " + providedMethod.Method.Name + " to Synapse action");
			}

			// The proxy for the calling connection supplies the Synapse client, so the call leaves
			// under the caller's Synapse identity while this proxy's reference is the target,
			// matching the from and to fields in the log.
			var proxy = await _proxyConnectionRepository.ResolvePlexusToSynapseProxyAsync(context.ConsumerConnectionId);
        
			var actionReference = action.SynapseActionReference;
            Log.Info("Translating Plexus streaming call {0}.{1} from {2}#{3} to {4}#{5} to Synapse call {6} from {7} to {8}",
                providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name, 
                context.ConsumerApplicationId, context.ConsumerConnectionId, Client.ApplicationId, Client.ConnectionId,
                actionReference, proxy.SynapseConnectionDescriptor.Reference, SynapseConnectionDescriptor.Reference);

            // Rebuilds the client action reference as a model reference (namespace, name with
            // version, null third part) and looks it up with the dictionary's super user. A null
            // result means the action is missing from the loaded metadata.
            var actionMetadata = _synapseMetadataDictionaryProvider.Current.GetAction(new BrariVan.Synapse.Model.References.ActionReference(actionReference.Namespace, new NameReference(actionReference.Name, actionReference.Version), null), _synapseMetadataDictionaryProvider.Current.SuperUser);
            if (actionMetadata == null)
            {
                throw new InvalidOperationException($"Cannot find definition of Synapse action {actionReference} in metadata. Please check mapping from {providedMethod.ProvidedService.Service.Id}.{providedMethod.Method.Name} in PlexusActionMap.xml and ensure that the action is defined in MetadataRepository.xml.");
            }

            // Message references are built from the string form of the metadata's input and output
            // messages.
            var inputMessageReference = new MessageReference(actionMetadata.InputMessage.ToString());
            var outputMessageReference = new MessageReference(actionMetadata.OutputMessage.ToString());

            // The target is this proxy's Synapse instance, and the action is declared with the
            // streaming kind.
            var metadata = new RemoteActionMetadata(SynapseConnectionDescriptor.Reference, new ActionMetadata(actionReference, inputMessageReference, outputMessageReference, ActionKind.Streaming));

			// The Plexus input message id tells the translator how to read the request bytes and
			// produce Synapse request bytes.
			var plexusRequestBytes = _messageTranslator.TranslatePlexusToSynapse(providedMethod.Method.InputMessage.Id, request);

			// Each Synapse response becomes a deferred translate-and-write, and Concat runs these
			// one at a time. Writes therefore never overlap and keep Synapse's order: responses A,
			// B, C are written A, then B, then C. LastOrDefaultAsync makes the task wait for the
			// whole sequence without throwing on an empty stream, and the call's cancellation
			// token ends the wait.
			await (await proxy.Client.InvokeStreaming(metadata, plexusRequestBytes, context.CancellationToken).ConfigureAwait(false))
                .Select(response => Observable.FromAsync(async () =>
                {
					byte[] plexusResponseBytes = _messageTranslator.TranslateSynapseToPlexus(actionMetadata.OutputMessage, response);
					await responseStream.WriteAsync(plexusResponseBytes, context.CancellationToken).ConfigureAwait(false);
				}))
				.Concat()
				.LastOrDefaultAsync()
				.ToTask(context.CancellationToken)
                .ConfigureAwait(false);

			Log.Info("Successfully translated Plexus streaming call {0}.{1} from {2}#{3} to {4}#{5} to Synapse call {6} from {7} to {8}",
				providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name,
				context.ConsumerApplicationId, context.ConsumerConnectionId, Client.ApplicationId, Client.ConnectionId,
				actionReference, proxy.SynapseConnectionDescriptor.Reference, SynapseConnectionDescriptor.Reference);
		}

		/// <summary>
		/// Uses the same mapping and translation as the streaming path, but makes one Invoke call
		/// and returns one translated reply to the Plexus caller.
		/// </summary>
		private async Task<byte[]> OnUnaryMethodCallAsync(byte[] request, MethodCallContext context, IProvidedMethod providedMethod)
		{
			Log.Info("Unary method called: {0}.{1}", providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name);

			if (!_synapseActionMap.TryGetByPlexusName(providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name, out var action))
			{
				throw new InvalidOperationException("Cannot map Plexus method " + providedMethod.Method.Name + " to Synapse action");
			}

			var proxy = await _proxyConnectionRepository.ResolvePlexusToSynapseProxyAsync(context.ConsumerConnectionId);

			var actionReference = action.SynapseActionReference;
			Log.Info("Translating Plexus call {0}.{1} from {2}#{3} to {4}#{5} to Synapse call {6} from {7} to {8}",
				providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name, context.ConsumerApplicationId, context.ConsumerConnectionId, Client.ApplicationId, Client.ConnectionId,
				actionReference, proxy.SynapseConnectionDescriptor.Reference, SynapseConnectionDescriptor.Reference);

            var actionMetadata = _synapseMetadataDictionaryProvider.Current.GetAction(new BrariVan.Synapse.Model.References.ActionReference(actionReference.Namespace, new NameReference(actionReference.Name, actionReference.Version), null), _synapseMetadataDictionaryProvider.Current.SuperUser);

            var inputMessageReference = new MessageReference(actionMetadata.InputMessage.ToString());
            var outputMessageReference = new MessageReference(actionMetadata.OutputMessage.ToString());

            // ActionKind.Action marks a single request and reply; the streaming path uses
            // ActionKind.Streaming.
            var metadata = new RemoteActionMetadata(SynapseConnectionDescriptor.Reference, new ActionMetadata(actionReference, inputMessageReference, outputMessageReference, ActionKind.Action));

            var plexusRequestBytes = _messageTranslator.TranslatePlexusToSynapse(providedMethod.Method.InputMessage.Id, request);
            // The request goes out under the caller's Synapse identity resolved above, and the
            // Plexus call's cancellation token is passed through.
            var synapseResponseBytes = await proxy.Client.Invoke(metadata, plexusRequestBytes, context.CancellationToken).ConfigureAwait(false);
            
            // The reply is decoded using the Synapse output message from the action metadata, not
            // the Plexus method's output message.
            var plexusResponseBytes = _messageTranslator.TranslateSynapseToPlexus(actionMetadata.OutputMessage, synapseResponseBytes);

            Log.Info("Successfully translated Plexus call {0}.{1} from {2}#{3} to {4}#{5} to Synapse call {6} from {7} to {8}",
                providedMethod.ProvidedService.Service.Id, providedMethod.Method.Name, context.ConsumerApplicationId, context.ConsumerConnectionId, Client.ApplicationId, Client.ConnectionId,
                actionReference, proxy.SynapseConnectionDescriptor.Reference, SynapseConnectionDescriptor.Reference);

            return plexusResponseBytes;
        }

		public async Task DisconnectAsync()
		{
			// Client is read once, so the null check and the disconnect use the same instance.
			// Before ConnectAsync this does nothing.
			var client = Client;
			if (client != null)
			{
				await client.DisconnectAsync().ConfigureAwait(false);
			}
		}

		public void Dispose()
		{
			// Does nothing if ConnectAsync never created a client.
			Client?.Dispose();
		}

        private readonly IClientFactory _clientFactory;
        private readonly IRegistryProvider _registryProvider;
        private readonly SynapseActionMap _synapseActionMap;
        private readonly SynapseMetadataDictionaryProvider _synapseMetadataDictionaryProvider;
        private readonly MessageTranslator _messageTranslator;
        private readonly IProxyConnectionRepository _proxyConnectionRepository;
        private readonly IInteropBrokerDirectoryProvider _interopBrokerDirectoryProvider;
        private readonly string _plexusAppId;
    }
}
