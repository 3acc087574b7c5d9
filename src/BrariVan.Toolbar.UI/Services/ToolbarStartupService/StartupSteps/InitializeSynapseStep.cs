/*
 * Runs two independent stages. The first loads the interop configuration unless the command-line
 * flag asks for local metadata. The second starts Synapse only when the setting enables it. Each
 * stage has its own try, so a failed configuration load still lets Synapse start. Neither stage's
 * exceptions leave Perform. With Synapse disabled the method returns after the first stage.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.UI.Services.Synapse;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Loads the interop configuration (unless local metadata is asked for), then starts Synapse
    /// when it is enabled. Each part logs its own failure, so neither stops startup.
    /// </summary>
    internal sealed class InitializeSynapseStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeSynapseStep>();
        private readonly ISynapseConfigurationLoader _configurationLoader;
        private readonly ISynapseSettings _synapseSettings;
        private readonly ISynapseInitializationService _synapseInitializationService;
        private readonly ICommandLineArguments _commandLineArguments;

        public InitializeSynapseStep(ISynapseConfigurationLoader configurationLoader, ISynapseSettings synapseSettings,
            ISynapseInitializationService synapseInitializationService, ICommandLineArguments commandLineArguments)
        {
            _configurationLoader = configurationLoader;
            _synapseSettings = synapseSettings;
            _synapseInitializationService = synapseInitializationService;
            _commandLineArguments = commandLineArguments;
        }

        public string Description => "Starting Interop services";

        public async Task Perform(StartupContext startupContext)
        {
            // Reported before either stage, so the progress shows even when both stages are
            // skipped or fail.
            startupContext.ReportProgress(ProgressStatus.InitializingInterop);
            try
            {
                // The flag check sits inside the try as well, so an exception while reading it is
                // also logged and swallowed.
                if (_commandLineArguments.UseLocalSynapseMetadata)
                {
                    Log.Warn("Skipping loading interop configuration because UseLocalSynapseMetadata flag is specified");
                }
                else
                {
                    await _configurationLoader.Load().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Log.Error("Interop configuration loading failed", e);
            }

            // Checked only after the configuration stage has finished or failed, so that stage
            // always runs first, whatever the setting says.
            if (!_synapseSettings.EnableSynapse)
            {
                Log.Warn("Skipping Synapse start because Synapse is disabled");
                return;
            }

            try
            {
                // ConfigureAwait(false), so the rest of the method does not depend on the calling
                // context.
                await _synapseInitializationService.Initialize().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error("Synapse failed to start", e);
            }
        }
    }
}
