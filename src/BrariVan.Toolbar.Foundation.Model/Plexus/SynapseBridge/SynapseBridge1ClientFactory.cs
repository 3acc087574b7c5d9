using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Plexus;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
	/// <summary>
	/// Implementation is based on BrariVan.Toolbar.Plexus.SynapseBridge1ClientImplementation.create(.) which is no good
	/// as the implementation is glued with ProxyConnectionRepository
	/// </summary>
	class SynapseBridge1ClientFactory : ISynapseBridge1ClientFactory
	{
		private readonly IPlexusBrokerConfigProvider _configProvider;
		private readonly Func<ISynapseBridge1ActionHost> _synapseBridge1ActionHostFactory;

		public SynapseBridge1ClientFactory(IPlexusBrokerConfigProvider configProvider, Func<ISynapseBridge1ActionHost> synapseBridge1ActionHostFactory)
		{
			_configProvider = configProvider;
			_synapseBridge1ActionHostFactory = synapseBridge1ActionHostFactory;
		}

		/// <summary>
		/// A new action host is created for every client, and the connection attempt is limited to
		/// sixty seconds.
		/// </summary>
		public Task<ISynapseBridge1Client> CreateAsync()
		{
			// BrariVan.Synapse.Client.Protocol.MessagingConnectionFactory also hard-references with XML application metadata XML parse hacks
			
			var connectionFactory = new ConnectionFactory((Endpoint)_configProvider.SynapseEndpoint, TimeSpan.FromSeconds(60));

			var clientConfig = new SynapseBridge1ClientConfig(_synapseBridge1ActionHostFactory());

			// Passes no cancellation token, so only the sixty second connection timeout bounds the
			// wait.
			return connectionFactory.Connect<ISynapseBridge1Client>(clientConfig, default);

		}
	}
}
