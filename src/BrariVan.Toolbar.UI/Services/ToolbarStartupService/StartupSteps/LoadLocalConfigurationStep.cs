using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Records the local configuration (version and the command line's login and trust-store
    /// choices), applies the stored proxy settings and loads the current component manifest.
    /// </summary>
    internal sealed class LoadLocalConfigurationStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadLocalConfigurationStep>();
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private readonly IProxySettingsRepository _proxySettingsRepository;
        private readonly IProxyConfigurator _proxyConfigurator;
        private readonly ILocalToolbarComponentManifestCache _toolbarComponentManifestCache;

        public LoadLocalConfigurationStep(ICommandLineArguments commandLineArguments,
            IToolbarVersionProvider toolbarVersionProvider,
            IProxySettingsRepository proxySettingsRepository,
            IProxyConfigurator proxyConfigurator,
            ILocalToolbarComponentManifestCache toolbarComponentManifestCache)
        {
            _commandLineArguments = commandLineArguments;
            _toolbarVersionProvider = toolbarVersionProvider;
            _proxySettingsRepository = proxySettingsRepository;
            _proxyConfigurator = proxyConfigurator;
            _toolbarComponentManifestCache = toolbarComponentManifestCache;
        }

        public string Description => "Load local configuration";

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.LoadingConfiguration);
            var toolbarContext = startupContext.ToolbarContext;

            Log.Debug("Updating toolbar context with local configuration.");
            toolbarContext.UpdateLocalConfiguration(new LocalConfiguration(
                version: _toolbarVersionProvider.Version,
                useTransparentAuthentication: !_commandLineArguments.DisableIWA,
                privateTrustStorePath: _commandLineArguments.PrivateTrustStorePath ?? string.Empty,
                useWebLoginPage: _commandLineArguments.UseWebLogin,
                forceDisableAuthFallback: _commandLineArguments.DisableAuthFallback,
                useLocalChromiumHost: _commandLineArguments.UseLocalChromiumHost,
                useSecondaryMsaLoginId: _commandLineArguments.UseSecondaryMsaLoginId ?? string.Empty));

            var proxySettings = await _proxySettingsRepository.LoadProxySettingsAsync();
            _proxyConfigurator.Configure(proxySettings);

            Log.Debug("Loading current manifest");
            toolbarContext.SetCurrentManifest(_toolbarComponentManifestCache.LoadCurrentManifest());
        }
    }
}
