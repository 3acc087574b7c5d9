/*
 * Post-startup step that queues an analytics event describing the session: which main UI is active
 * and the toolbar context's location name. It returns a completed task at once and does not wait
 * for the event to be published.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.ToolbarContext;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.UI.Framework.MainWindow;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
    public class ToolbarSessionAnalyzeStep : IPostStartupStep
    {
        private ILog Log = LogManager.GetLogger<ToolbarSessionAnalyzeStep>();

        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IMainWindowStrategyContext _mainWindowStrategyContext;
        private readonly IToolbarContext _toolbarContext;

        public ToolbarSessionAnalyzeStep(IAutopushAnalyticServiceClient autopushAnalyticServiceClient, IMainWindowStrategyContext mainWindowStrategyContext, IToolbarContext toolbarContext)
        {
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _mainWindowStrategyContext = mainWindowStrategyContext;
            _toolbarContext = toolbarContext;
        }

        public Task Perform(StartupContext startupContext)
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(ToolbarSessionContextEvent.Create(GetMainUiType().ToString(), _toolbarContext.Location.Name));

            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Maps the current main window strategy to a UI type by its runtime class. An unrecognised
        /// strategy, including null, is logged as an error and reported as Toolbar, so the event is
        /// still sent with a value.
        /// </summary>
        private MainUiType GetMainUiType()
        {
            var strategy = _mainWindowStrategyContext.GetCurrentStrategy();

            if (strategy is MainWindowService)
            {
                return MainUiType.Toolbar;
            }

            if (strategy is PandoraMainWindowStrategy)
            {
                return MainUiType.Pandora;
            }

            Log.Error("Unknown main ui type");
            return MainUiType.Toolbar;
        }
    }
}
