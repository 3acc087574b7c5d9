/*
 * Reports the feature-flag progress, then awaits the manager's Initialize inside a try. Any
 * exception is logged as an error and the step completes normally.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Loads the signed-in user's feature flags. A failure is logged and startup goes on without
    /// them.
    /// </summary>
    internal sealed class LoadPersonalFeatureFlagStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadPersonalFeatureFlagStep>();
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;

        public LoadPersonalFeatureFlagStep(IPersonalFeatureFlagManager personalFeatureFlagManager)
        {
            _personalFeatureFlagManager = personalFeatureFlagManager;
        }

        public string Description => "Load personal feature flags";

        public async Task Perform(StartupContext startupContext)
        {
            // Reported before the attempt, so it appears even when loading fails.
            startupContext.ReportProgress(ProgressStatus.LoadingFeatureFlags);
            try
            {
                // Any failure here, synchronous or after an await, ends in the catch below, so
                // this step never stops startup.
                await _personalFeatureFlagManager.Initialize();
            }
            catch (Exception e)
            {
                Log.Error("Loading personal feature flags failed", e);
            }
        }
    }
}
