/*
 * A startup step that starts three services in a fixed order: it initializes interop with the main
 * toolbar, awaits authentication, then runs mission control. Nothing is caught, so an exception
 * from any call ends Perform and skips the later ones. Mission control therefore runs only after
 * authentication has completed without throwing. Report is the authenticating status.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Services;
using BrariVan.Toolbar.Lite.Services.Authentication;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class InitializeServicesStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeServicesStep>();

        private readonly IMainToolbarClient _mainToolbarClient;
        private readonly IAuthenticationService _authenticationService;
        private readonly IMissionControl _missionControl;
        private readonly ILiteCommandLineParametersParser _liteCommandLineParametersParser;
        private readonly IStartupParametersProvider _startupParametersProvider;

        public InitializeServicesStep(
            IMainToolbarClient mainToolbarClient,
            IAuthenticationService authenticationService,
            IMissionControl missionControl,
            ILiteCommandLineParametersParser liteCommandLineParametersParser, 
            IStartupParametersProvider startupParametersProvider)
        {
            // Every dependency is checked for null at construction. A missing registration
            // therefore fails when the step is built rather than partway through startup.
            Argument.RequireNotNull(mainToolbarClient, nameof(mainToolbarClient));
            Argument.RequireNotNull(missionControl, nameof(missionControl));
            Argument.RequireNotNull(authenticationService, nameof(authenticationService));
            Argument.RequireNotNull(liteCommandLineParametersParser, nameof(liteCommandLineParametersParser));
            Argument.RequireNotNull(startupParametersProvider, nameof(startupParametersProvider));

            _mainToolbarClient = mainToolbarClient;
            _authenticationService = authenticationService;
            _missionControl = missionControl;
            _liteCommandLineParametersParser = liteCommandLineParametersParser;
            _startupParametersProvider = startupParametersProvider;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            Log.Debug("Initialize interop with main toolbar.");
            // The client is initialized synchronously, so authentication begins only after this
            // call returns.
            _mainToolbarClient.Initialize();

            Log.Debug("Authenticate.");
            await _authenticationService.Authenticate();

            Log.Debug("Start mission control service.");
            // Run is called without awaiting anything, so Perform's task completes as soon as Run
            // returns.
            _missionControl.Run();
        }

        public string Description => "Initialize services";

        public IProgressStatus Report => ProgressStatus.Authenticating;
    }
}
