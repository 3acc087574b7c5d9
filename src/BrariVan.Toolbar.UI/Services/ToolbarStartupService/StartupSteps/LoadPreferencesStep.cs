using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Startup step that loads preferences; any failure is logged and swallowed, so startup carries
    /// on without them.
    /// </summary>
    internal class LoadPreferencesStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadPreferencesStep>();
        private readonly IPreferencesStartupStep _startupStep;

        public LoadPreferencesStep(IPreferencesStartupStep startupStep)
        {
            _startupStep = startupStep;
        }

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.LoadingPreferences);
            try
            {
                Log.InfoFormat("Loading preferences...");

                await _startupStep.Perform();
            }
            catch (Exception e)
            {
                // Catching every exception means a preferences failure never stops the remaining
                // startup steps.
                Log.ErrorFormat("Exception during loading preferences", e);
            }
        }

        public string Description => "Loading preferences";
    }
}
