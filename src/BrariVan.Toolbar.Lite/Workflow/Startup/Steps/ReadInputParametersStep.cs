/*
 * Reads the startup parameters and parses their command-line arguments. It then pushes the results
 * to two places: the WebSSO and CIDP availability flags onto the ToolbarContext, and a new
 * SynapseSettings into the settings wrapper. LoadLocalConfigurationStep reads StartupParameters
 * from the same kind of provider without reading them first.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using BrariVan.Toolbar.Model;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class ReadInputParametersStep: IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<ReadInputParametersStep>();
        private readonly IStartupParametersProvider _parametersProvider;
        private readonly ILiteCommandLineParametersParser _parametersParser;
        private readonly ILiteCommandLineArgumentsProvider _argumentsProvider;
        private readonly ISynapseSettingsWrapper _synapseSettingsWrapper;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;


        /// <summary>
        /// Four of the five dependencies are checked with Argument.RequireNotNull;
        /// argumentsProvider is stored as given.
        /// </summary>
        public ReadInputParametersStep(
            IStartupParametersProvider parametersProvider,
            ILiteCommandLineParametersParser parametersParser,
            ILiteCommandLineArgumentsProvider argumentsProvider,
            ISynapseSettingsWrapper synapseSettingsWrapper,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            Argument.RequireNotNull(parametersProvider, nameof(parametersProvider));
            Argument.RequireNotNull(parametersParser, nameof(parametersParser));
            Argument.RequireNotNull(synapseSettingsWrapper, nameof(synapseSettingsWrapper));
            Argument.RequireNotNull(toolbarDirectoriesProvider, nameof(toolbarDirectoriesProvider));

            _parametersProvider = parametersProvider;
            _parametersParser = parametersParser;
            _argumentsProvider = argumentsProvider;
            _synapseSettingsWrapper = synapseSettingsWrapper;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        }


        /// <summary>
        /// Perform is not async and returns an already completed task. An exception from reading,
        /// parsing or building the settings is therefore thrown from the call itself rather than
        /// stored in the returned task.
        /// </summary>
        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            Log.Debug("Reading startup parameters step.");
            // The read runs first, so the StartupParameters taken on the following lines reflect
            // it.
            _parametersProvider.ReadStartupParameters();
            Log.Debug("Done. (Reading startup parameters step)");

            var startupParameters = _parametersProvider.StartupParameters;

            // The parsed liteArgs is used only locally, for the two flags and the Synapse
            // endpoint.
            var liteArgs = _parametersParser.Parse(startupParameters.CommandLineArguments);
            toolbarContext.IsWebSsoAvailable = liteArgs.IsWebSsoAvailable;
            toolbarContext.IsCidpAvailable = liteArgs.IsCidpAvailable;

            var toolbaArguments = _argumentsProvider.ToolbaArguments;

            // The settings mix three sources. The enable flag, the event-source flag and the
            // default action timeout come from ToolbaArguments; the endpoint comes from the
            // freshly parsed liteArgs; the metadata directory comes from the directories provider.
            var synapseSettings = new SynapseSettings(enableSynapse: toolbaArguments.EnableSynapse,
                                                      useEventSource: toolbaArguments.UseSynapseEventSource,
                                                      synapseEndpoint: liteArgs.SynapseEndpoint,
                                                      actionTimeoutMs: toolbaArguments.SynapseDefaultActionTimeout,
                                                      metadataDirectory: _toolbarDirectoriesProvider.SynapseMetadataDirectory);

            _synapseSettingsWrapper.SetSettings(synapseSettings);

            return Task.FromResult(true);
        }

        public string Description => "Read input parameters";

        public IProgressStatus Report => null;
    }
}
