/*
 * Registers an application instance id with the toolbar's registration service, either a freshly
 * generated one or one supplied by the caller. The toolbar client is fetched once from the client
 * provider and reused for later registrations.
 */
using System.Threading.Tasks;
using Generated.BrariVan;
using Generated.Interop;
using Plexus;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    [ManualRegistration]
    internal class PlexusIdRegistrator : IPlexusIdRegistrator
    {
        private readonly ClientRepository.IClientProvider _clientProvider;
        /// <summary>
        /// Stays null until the first registration, then holds the client for this instance's
        /// lifetime.
        /// </summary>
        private IToolbarClient _toolbarClient;

        public PlexusIdRegistrator(ClientRepository.IClientProvider clientProvider)
        {
            _clientProvider = clientProvider;
        }

        /// <summary>
        /// The id is returned only after registration completes, so callers never receive an id
        /// that failed to register.
        /// </summary>
        public async Task<global::Plexus.UniqueId> RequestPlexusInstanceId()
        {
            var plexusAppInstanceId = global::Plexus.UniqueId.Generate();
            await RegisterPlexusInstanceId(plexusAppInstanceId);
            return plexusAppInstanceId;
        }

        public async Task RegisterPlexusInstanceId(global::Plexus.UniqueId plexusAppInstanceId)
        {
            var toolbarClient = await GetToolbarClient();

            // The Plexus id is carried as the message UniqueId, using the same Hi and Lo values.
            var proto = new RegisterInstanceIdRequest
            {
                AppInstanceId = plexusAppInstanceId.AsGlobalProto()
            };
            // Awaiting the converted call makes registration failures surface to the caller.
            await toolbarClient.AppRegistrationService.RegisterInstanceId(proto).AsTask();
        }

        private async Task<IToolbarClient> GetToolbarClient()
        {
            // The first call awaits the provider and stores the result, and later calls return the
            // stored client.
            return _toolbarClient ?? (_toolbarClient = await _clientProvider.GetToolbarClient());
        }
    }
}
