/*
 * Startup step that initializes the personal feature flag manager. It logs any exception and does
 * not rethrow it, so a failure here does not stop the later startup steps.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    internal class LoadFeatureFlagStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadFeatureFlagStep>();
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;

        /// <summary>
        /// Progress status shown while this step runs.
        /// </summary>
        public IProgressStatus Report { get; } = ProgressStatus.LoadingFeatureFlags;

        public LoadFeatureFlagStep(IPersonalFeatureFlagManager personalFeatureFlagManager)
        {
            _personalFeatureFlagManager = personalFeatureFlagManager;
        }

        public async Task Perform(
            ToolbarContext toolbarContext,
            IWindowContext? windowContext)
        {
            try
            {
                Log.InfoFormat("Loading feature flags for lite...");
                // Awaited inside the try, so both synchronous and asynchronous failures of
                // `Initialize` are caught below.
                await _personalFeatureFlagManager.Initialize();
                Log.InfoFormat("Loading feature flags for lite for lite completed");
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception during loading feature flags  for lite", e);
            }
        }

        public string? Description => "Loads feature flags from tbws";
    }
}
