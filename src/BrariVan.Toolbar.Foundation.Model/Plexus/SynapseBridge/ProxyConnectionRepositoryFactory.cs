/*
 * Builds a new proxy connection repository on each Create call, using configuration read at that
 * moment. The Synapse metadata directory feeds the application, action and message maps and the
 * metadata dictionary provider. The broker working directory locates the Plexus registry JSON, and
 * the Synapse endpoint feeds the messaging connection factory. The six injected services are
 * stored once and handed unchanged to every repository it builds.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using BrariVan.Synapse.Client.Protocol;
using Plexus.Interop;
using Plexus.Interop.Metamodel.Json;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
	// This factory owns construction of synapse bridge dependency sub-tree
	// because actual configuration is available at runtime.

	internal class ProxyConnectionRepositoryFactory : IProxyConnectionRepositoryFactory
	{
		public ProxyConnectionRepositoryFactory(
			IPlexusBrokerConfigProvider configProvider,
			IInteropBrokerDirectoryProvider interopBrokerDirectoryProvider,
			IInteropLifecycleEventListener interopLifecycleEventListener,
			IInteropAppInstancesRepository interopAppInstancesRepository,
			IAutopushAnalyticServiceClient analyticServiceClient,
			IPlexusIdRegistrator plexusIdRegistrator
		)
		{
			_configProvider = configProvider;
			_interopBrokerDirectoryProvider = interopBrokerDirectoryProvider;
			_interopLifecycleEventListener = interopLifecycleEventListener;
			_interopAppInstancesRepository = interopAppInstancesRepository;
			_analyticServiceClient = analyticServiceClient;
			_plexusIdRegistrator = plexusIdRegistrator;
		}

		/// <summary>
		/// Returns the library's shared client factory instance on each access; no copy is stored
		/// in a field.
		/// </summary>
		private IClientFactory ClientFactory => global::Plexus.Interop.ClientFactory.Instance;

		public IProxyConnectionRepository Create()
		{
			// Read once, so all four metadata objects below load from the same directory even if
			// the provider's value changes meanwhile.
			string metadataDirectory = _configProvider.SynapseMetadataDirectory;

			var appMap = new ApplicationMap(metadataDirectory);
			var actionMap = new SynapseActionMap(metadataDirectory);
			var messageMap = new SynapseMessageMap(metadataDirectory);
			var synapseMetadataDictionaryProvider = new SynapseMetadataDictionaryProvider(metadataDirectory);

			// For a broker working directory D, the registry file is D\metadata\interop.json,
			// joined with the platform separator.
			var plexusRegistryProvider = new JsonRegistryProvider(Path.Combine(_configProvider.BrokerWorkingDir, "metadata", "interop.json"));
			var messagingConnectionFactory = new MessagingConnectionFactory(_configProvider.SynapseEndpoint);
            // The translator receives the same dictionary provider instance that is also passed to
            // the repository, so both work from one metadata set.
            var messageTranslator = new MessageTranslator(synapseMetadataDictionaryProvider, messageMap);

			return new ProxyConnectionRepository(plexusRegistryProvider, appMap, actionMap, ClientFactory,
				messagingConnectionFactory, messageTranslator, synapseMetadataDictionaryProvider, _interopBrokerDirectoryProvider,
				_interopLifecycleEventListener, _interopAppInstancesRepository, _analyticServiceClient,
				_plexusIdRegistrator);
		}

		private readonly IPlexusBrokerConfigProvider _configProvider;
		private readonly IInteropBrokerDirectoryProvider _interopBrokerDirectoryProvider;
		private readonly IInteropLifecycleEventListener _interopLifecycleEventListener;
		private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;
		private readonly IAutopushAnalyticServiceClient _analyticServiceClient;
		private readonly IPlexusIdRegistrator _plexusIdRegistrator;
	}
}
