/*
 * Resolves which location the toolbar uses and records it on the ToolbarContext. It also records
 * the connected location name, a fixed local configuration and the current component manifest, and
 * it applies the saved proxy settings. Location names come from the lite command-line arguments,
 * with the startup parameters' DefaultLocation as the fallback. StartupParameters is read here
 * without calling ReadStartupParameters; among these steps only ReadInputParametersStep makes that
 * call. Everything runs in order within one Perform call and nothing is caught, so a failure in
 * any stage ends the step before the later stages run.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal sealed class LoadLocalConfigurationStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadLocalConfigurationStep>();
        private readonly IStartupParametersProvider _startupParametersProvider;
        private readonly ILiteCommandLineArgumentsProvider _liteCommandLineArgumentsProvider;
        private readonly ILocationProvider _locationProvider;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private readonly IProxySettingsRepository _proxySettingsRepository;
        private readonly IProxyConfigurator _proxyConfigurator;
        private readonly ILocalToolbarComponentManifestCache _toolbarComponentManifestCache;


        /// <summary>
        /// Every one of the seven dependencies is checked with Argument.RequireNotNull before any
        /// field is assigned.
        /// </summary>
        public LoadLocalConfigurationStep(IStartupParametersProvider startupParametersProvider,
            ILiteCommandLineArgumentsProvider liteCommandLineArgumentsProvider,
            ILocationProvider locationProvider,
            IToolbarVersionProvider toolbarVersionProvider,
            IProxySettingsRepository proxySettingsRepository,
            IProxyConfigurator proxyConfigurator,
            ILocalToolbarComponentManifestCache toolbarComponentManifestCache)
        {
            Argument.RequireNotNull(startupParametersProvider, nameof(startupParametersProvider));
            Argument.RequireNotNull(proxySettingsRepository, nameof(proxySettingsRepository));
            Argument.RequireNotNull(proxyConfigurator, nameof(proxyConfigurator));
            Argument.RequireNotNull(liteCommandLineArgumentsProvider, nameof(liteCommandLineArgumentsProvider));
            Argument.RequireNotNull(locationProvider, nameof(locationProvider));
            Argument.RequireNotNull(toolbarVersionProvider, nameof(toolbarVersionProvider));
            Argument.RequireNotNull(toolbarComponentManifestCache, nameof(toolbarComponentManifestCache));

            _startupParametersProvider = startupParametersProvider;
            _liteCommandLineArgumentsProvider = liteCommandLineArgumentsProvider;
            _locationProvider = locationProvider;
            _toolbarVersionProvider = toolbarVersionProvider;
            _proxySettingsRepository = proxySettingsRepository;
            _proxyConfigurator = proxyConfigurator;
            _toolbarComponentManifestCache = toolbarComponentManifestCache;
        }


        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            Log.Debug("Loading local configuration.");

            // Both argument sets are taken from the provider as they are; this step does not parse
            // the command line itself.
            var liteArgs = _liteCommandLineArgumentsProvider.LiteCommandLineArguments;
            var toolbarArguments = _liteCommandLineArgumentsProvider.ToolbaArguments;

            // If in command line we are not provided with location name, use the default one from the startup parameters.
            var locationNameDefault = _startupParametersProvider.StartupParameters.DefaultLocation;
            var locationName = liteArgs.NgLiteLocation;

            Log.DebugFormat("Default location name: '{0}', command line location name: '{1}'", locationNameDefault, locationName);

            // A null, empty or whitespace-only NgLiteLocation falls back to the default. For
            // example, with NgLiteLocation "  " and DefaultLocation "X", "X" is passed to
            // GetLocation. Any other value is passed on unchanged.
            var locationNameToExpand = string.IsNullOrWhiteSpace(locationName) ? locationNameDefault : locationName;

            Log.InfoFormat("Using location '{0}'", locationNameToExpand);
            var location = _locationProvider.GetLocation(locationNameToExpand);
            // Updating the model first.
            toolbarContext.UpdateLocation(location);

            Log.Debug("Updating toolbar connected location.");
            var connectedLocationName = liteArgs.NgLiteConnectedLocation;
            // If not provided, we set it to the default location
            // otherwise we use the provided one.
            var connectedLocationNameToExpand = string.IsNullOrWhiteSpace(connectedLocationName) ?
                locationNameDefault :
                connectedLocationName;

            // The fallback here is DefaultLocation, not the location chosen above. With
            // NgLiteLocation "A", no connected location and DefaultLocation "X", the context gets
            // location "A" but connected location name "X".
            toolbarContext.UpdateConnectedLocationName(connectedLocationNameToExpand);

            Log.Debug("Updating toolbar context with local configuration.");
            // Only the version and UseLocalChromiumHost vary. In this step transparent
            // authentication and the web login page are always off, and the private trust store
            // path is always empty.
            var localConfiguration = new LocalConfiguration(
                    version: _toolbarVersionProvider.Version,
                    useTransparentAuthentication: false,
                    privateTrustStorePath: string.Empty,
                    useWebLoginPage: false,
                    useLocalChromiumHost: toolbarArguments.UseLocalChromiumHost);

            toolbarContext.UpdateLocalConfiguration(localConfiguration);

            Log.Debug("Initliaze proxy settings from command line params");
            // The settings are loaded asynchronously from the repository and passed straight to
            // the configurator; they are not stored on the context.
            var proxySettings = await _proxySettingsRepository.LoadProxySettingsAsync();
            _proxyConfigurator.Configure(proxySettings);

            Log.Debug("Loading current manifest");
            // The manifest is read synchronously from the local cache and set on the context as
            // its current manifest, as the last stage of the step.
            var currentManifest = _toolbarComponentManifestCache.LoadCurrentManifest();
            toolbarContext.SetCurrentManifest(currentManifest);
        }

        public string Description => "Load local configuration";
        public IProgressStatus Report => ProgressStatus.LoadingConfiguration;
    }
}
