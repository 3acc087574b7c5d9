using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.LayoutService;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Startup step that loads layouts. Any failure is logged and swallowed, so startup continues
    /// without them.
    /// </summary>
    internal class LoadLayoutsStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadLayoutsStep>();
        private readonly ILayoutServiceStartupStep _startupStep;

        public LoadLayoutsStep(ILayoutServiceStartupStep startupStep)
        {
            _startupStep = startupStep;
        }
        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.LoadingPreferences);
            try
            {
                Log.InfoFormat($"Loading layouts...");
                // Exceptions from the layout service are caught below rather than failing startup.
                await _startupStep.Perform();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat($"Exception during loading layouts", ex);
            }
        }
        public string Description => "Loading layouts";
    }
}
