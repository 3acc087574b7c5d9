/*
 * Hands out typed interop clients for the window manager and the toolbar, fetching each from the
 * client repository of the bridge controller's active interop connection. The bridge controller
 * comes through a Lazy, so it is only resolved on the first client request. The repository path is
 * re-read on every call, so each request uses whichever connection is active at that moment.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository
{
    [ManualRegistration]
    internal class ClientProvider : IClientProvider, IMagnetoWindowManagerClientProvider, IToolbarClientProvider
    {
        public Task<IMagnetoWindowManagerClient> GetMagnetoWindowManagerClient()
        {
            return PlexusClientRepository.GetClientAsync<IMagnetoWindowManagerClient>();
        }

        public Task<IToolbarClient> GetToolbarClient()
        {
            return PlexusClientRepository.GetClientAsync<IToolbarClient>();
        }

        public ClientProvider(System.Lazy<IBridgeController> bridgeControllerLazy)
        {
            _bridgeControllerLazy = bridgeControllerLazy;
        }

        private IPlexusClientRepository PlexusClientRepository => _bridgeControllerLazy.Value.ActiveInteropConnection.PlexusClientRepository;

        #region private fields

        private readonly System.Lazy<IBridgeController> _bridgeControllerLazy;

        #endregion
    }
}
