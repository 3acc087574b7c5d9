/*
 * Gathers everything needed to start the Synapse server into one SynapseServerSettings object.
 * GetSettings reads the host executable path and metadata directory from the directories provider,
 * the endpoint and action timeout in milliseconds from the Synapse settings, and the toolbar
 * version. It then asks a freshly created permission provider whether multi-machine interop is
 * enabled. All values are read again on each call, so later calls pick up changed sources.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine;
using BrariVan.Toolbar.Synapse.Server;

namespace BrariVan.Toolbar.Foundation.UI.Services.Synapse
{
    internal sealed class SynapseServerSettingsProvider : ISynapseServerSettingsProvider
    {
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly ISynapseSettings _synapseSettings;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        /// <summary>
        /// A factory rather than an instance, so each GetSettings call creates its own permission
        /// provider.
        /// </summary>
        private readonly System.Func<IMultiMachineInteropPermissionProvider> _multiMachineInteropServiceFactory;

        public SynapseServerSettingsProvider(IToolbarDirectoriesProvider toolbarDirectoriesProvider,
                                   ISynapseSettings synapseSettings,
                                   IToolbarVersionProvider toolbarVersionProvider, System.Func<IMultiMachineInteropPermissionProvider> multiMachineInteropServiceFactory)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _synapseSettings = synapseSettings;
            _toolbarVersionProvider = toolbarVersionProvider;
            _multiMachineInteropServiceFactory = multiMachineInteropServiceFactory;
        }

        public async Task<ISynapseServerSettings> GetSettings()
        {
            var executable = _toolbarDirectoriesProvider.SynapseHostFilePath;
            var endpoint = _synapseSettings.SynapseEndpoint;
            var actionTimeoutMs = _synapseSettings.SynapseActionTimeoutMs;
            var synapseMetadataDir = _toolbarDirectoriesProvider.SynapseMetadataDirectory;
            var toolbarVersion = _toolbarVersionProvider.Version;
            // The only awaited step; ConfigureAwait(false) means building the settings object need
            // not return to the caller's context, such as the UI thread.
            var isMultiMachineInteropEnabled = await _multiMachineInteropServiceFactory.Invoke().IsEnabled().ConfigureAwait(false);
            return new SynapseServerSettings(executable, endpoint, actionTimeoutMs, synapseMetadataDir, toolbarVersion, isMultiMachineInteropEnabled);
        }
    }
}
