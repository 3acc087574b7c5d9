/*
 * Assembles a PlexusClientRepository for a given broker working directory. The repository receives
 * the shared toolbar context, broker launcher, disconnect reporter, app-instance repository and
 * connection settings. The window manager, toolbar and toolbar launcher client factories are then
 * registered on it in that order, so its Run later starts one reconnecting client loop per
 * factory. Each Create call yields a separate repository with its own set of running clients.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository
{
    [ManualRegistration]
    internal class ClientRepositoryFactory : IClientRepositoryFactory
    {
        private readonly IMagnetoWindowManagerClientFactory _windowManagerClientFactory;
        private readonly IToolbarClientFactory _toolbarClientFactory;
        private readonly IToolbarLauncherClientFactory _toolbarLauncherClientFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IPlexusClientDisconnectedEventReporter _clientDisconnectedEventReporter;
        private readonly IInteropBrokerLauncher _interopBrokerLauncher;
        private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;
        private readonly IInteropConnectionSettingsProvider _interopConnectionSettingsProvider;

        public ClientRepositoryFactory(
            IMagnetoWindowManagerClientFactory windowManagerClientFactory,
            IToolbarClientFactory toolbarClientFactory,
            IToolbarLauncherClientFactory toolbarLauncherClientFactory,
            IToolbarContext toolbarContext,
            IPlexusClientDisconnectedEventReporter clientDisconnectedEventReporter,
            IInteropBrokerLauncher interopBrokerLauncher,
            IInteropAppInstancesRepository interopAppInstancesRepository,
            IInteropConnectionSettingsProvider interopConnectionSettingsProvider)
        {
            _windowManagerClientFactory = windowManagerClientFactory;
            _toolbarClientFactory = toolbarClientFactory;
            _toolbarLauncherClientFactory = toolbarLauncherClientFactory;
            _toolbarContext = toolbarContext;
            _clientDisconnectedEventReporter = clientDisconnectedEventReporter;
            _interopBrokerLauncher = interopBrokerLauncher;
            _interopAppInstancesRepository = interopAppInstancesRepository;
            _interopConnectionSettingsProvider = interopConnectionSettingsProvider;
        }

        /// <summary>
        /// The repository applies brokerWorkingDir to every client it creates, through the options
        /// builder.
        /// </summary>
        public IPlexusClientRepository Create(string brokerWorkingDir)
        {
            var clientRepository = new PlexusClientRepository(
                brokerWorkingDir,
                _toolbarContext,
                _interopBrokerLauncher,
                _clientDisconnectedEventReporter,
                _interopAppInstancesRepository,
                _interopConnectionSettingsProvider);

            // Each AddClientFactory call also registers the toolbar app instance id and records
            // the factory's ClientAppId. Run starts loops only for factories present when it is
            // called, so these calls must come before Run.
            clientRepository.AddClientFactory(_windowManagerClientFactory);
            clientRepository.AddClientFactory(_toolbarClientFactory);
            clientRepository.AddClientFactory(_toolbarLauncherClientFactory);

            return clientRepository;
        }
    }
}
