/*
 * A startup step that loads interop configuration first and then starts Synapse, awaiting each in
 * turn. Each half has its own catch that logs an error, so a failed load still lets Synapse start,
 * and neither failure fails startup. Loading is skipped when the UseLocalSynapseMetadata argument
 * is set. Starting is skipped when the Synapse settings disable it. Both skips are logged as
 * warnings.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Services.Synapse;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class InitializeSynapseLiteStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeSynapseLiteStep>();

        private readonly ISynapseSettings _synapseSettings;
        private readonly ISynapseInitializationService _synapseInitializationService;
        private readonly ISynapseConfigurationLoader _configurationLoader;
        private readonly ILiteCommandLineArgumentsProvider _commandLineArgumentsProvider;

        public InitializeSynapseLiteStep(
            ISynapseConfigurationLoader configurationLoader,
            ISynapseSettings synapseSettings,
            ISynapseInitializationService synapseInitializationService,
            ILiteCommandLineArgumentsProvider commandLineArgumentsProvider)
        {
            Argument.RequireNotNull(configurationLoader, nameof(configurationLoader));
            Argument.RequireNotNull(synapseSettings, nameof(synapseSettings));
            Argument.RequireNotNull(synapseInitializationService, nameof(synapseInitializationService));
            Argument.RequireNotNull(commandLineArgumentsProvider, nameof(commandLineArgumentsProvider));

            _configurationLoader = configurationLoader;
            _synapseSettings = synapseSettings;
            _synapseInitializationService = synapseInitializationService;
            _commandLineArgumentsProvider = commandLineArgumentsProvider;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            // Every exception inside LoadConfiguration is caught, so StartSynapse runs after it
            // finishes even when the load failed.
            await LoadConfiguration().ConfigureAwait(false);
            await StartSynapse().ConfigureAwait(false);
        }

        public string Description => "Starting Interop services";

        /// <summary>
        /// Report uses the same InitializingInterop status as the Plexus interop step.
        /// </summary>
        public IProgressStatus Report => ProgressStatus.InitializingInterop;

        // NOTE: configuration must be loaded regardless of Synapse is enabled.
        private async Task LoadConfiguration()
        {
            try
            {
                // ToolbaArguments is read inside the try, so an exception while reading the flag
                // is logged the same way as a failed load.
                if (!_commandLineArgumentsProvider.ToolbaArguments.UseLocalSynapseMetadata)
                {
                    Log.Debug("Loading Interop configuration data.");
                    await _configurationLoader.Load().ConfigureAwait(false);
                    Log.Debug("Done. (Loading Interop configuration data)");
                }
                else
                {
                    Log.WarnFormat("Skipping loading interop configuration because UseLocalSynapseMetadata flag is specified");
                }
            }
            catch (Exception e)
            {
                Log.Error("Interop configuration loading failed", e);
            }
        }

        private async Task StartSynapse()
        {
            // EnableSynapse is read outside the try, so an exception from the settings themselves
            // is not caught here and fails the step.
            if (_synapseSettings.EnableSynapse)
            {
                try
                {
                    Log.Debug("Starting synapse.");
                    // Only the Initialize call and its log lines are guarded. A failure is logged
                    // as an error, and the step still completes normally.
                    await _synapseInitializationService.Initialize().ConfigureAwait(false);
                    Log.Debug("Done. (Starting synapse)");
                }
                catch (Exception e)
                {
                    Log.Error("Synapse failed to start", e);
                }
            }
            else
            {
                Log.WarnFormat("Skipping Synapse and Opus registration because Synapse is disabled");
            }
        }
    }
}
