/*
 * Builds generic clients from a shared registry, broker directory provider and subscription stream
 * factory. A client can get a newly requested instance id, or it can be given an existing one.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    public class GenericPlexusClientFactory : IGenericPlexusClientFactory
    {
        private readonly IPlexusRegistry _plexusRegistry;
        private readonly IPlexusIdRegistrator _plexusIdRegistrator;
        private readonly IInteropBrokerDirectoryProvider _brokerDirectoryProvider;
        private readonly ISubscriptionStreamFactory _subscriptionStreamFactory;

        public GenericPlexusClientFactory(
            IPlexusRegistry plexusRegistry,
            IPlexusIdRegistrator plexusIdRegistrator,
            IInteropBrokerDirectoryProvider brokerDirectoryProvider,
            ISubscriptionStreamFactory subscriptionStreamFactory
        )
        {
            _plexusRegistry = plexusRegistry;
            _plexusIdRegistrator = plexusIdRegistrator;
            _brokerDirectoryProvider = brokerDirectoryProvider;
            _subscriptionStreamFactory = subscriptionStreamFactory;
        }

        public async Task<IGenericPlexusClient> CreateClient(string appId)
        {
            // A fresh instance id is awaited first, then construction goes through the overload
            // that takes an explicit id.
            var applicationInstanceId = await _plexusIdRegistrator.RequestPlexusInstanceId();
            return await CreateClient(appId, applicationInstanceId);
        }

        public Task<IGenericPlexusClient> CreateClient(string appId, global::Plexus.UniqueId appInstanceId)
        {
            // The app id is resolved through the registry first. With `PlexusRegistry`, an unknown
            // id throws `PlexusAppIsNotFoundException` here, before any client is built.
            var client = new GenericPlexusClient(_plexusRegistry.GetApplication(appId).Id, appInstanceId,
                _brokerDirectoryProvider.WorkingDir, _plexusRegistry, _subscriptionStreamFactory);
            // Construction is synchronous, so the client is returned as an already completed task.
            return Task.FromResult(client as IGenericPlexusClient);
        }
    }
}
