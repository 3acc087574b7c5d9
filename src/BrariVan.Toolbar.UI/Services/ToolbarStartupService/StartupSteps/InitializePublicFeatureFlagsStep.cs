using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Loads the public feature flags (those known before sign-in) for the last user to sign in.
    /// A failure is logged and startup goes on with the flags' defaults.
    /// </summary>
    internal sealed class InitializePublicFeatureFlagsStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializePublicFeatureFlagsStep>();
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;

        public InitializePublicFeatureFlagsStep(IPublicFeatureFlagManager publicFeatureFlagManager)
        {
            _publicFeatureFlagManager = publicFeatureFlagManager;
        }

        public string Description => "Initialize public feature flags";

        public async Task Perform(StartupContext startupContext)
        {
            try
            {
                await _publicFeatureFlagManager.Initialize(startupContext.LastLoginName);
            }
            catch (Exception e)
            {
                Log.Error("Loading public feature flags failed", e);
            }
        }
    }
}
