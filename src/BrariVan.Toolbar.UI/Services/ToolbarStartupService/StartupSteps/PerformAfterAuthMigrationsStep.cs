using System.Threading.Tasks;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Runs the migrations due once the user has signed in and the user's apps are loaded.
    /// </summary>
    internal sealed class PerformAfterAuthMigrationsStep : IStartupStep
    {
        private readonly IToolbarMigrationService _toolbarMigrationService;

        public PerformAfterAuthMigrationsStep(IToolbarMigrationService toolbarMigrationService)
        {
            _toolbarMigrationService = toolbarMigrationService;
        }

        public string Description => "Perform migrations after authentication";

        public Task Perform(StartupContext startupContext)
        {
            return _toolbarMigrationService.PerformMigration(startupContext, MigrationStep.StartupAfterUserAppsLoaded);
        }
    }
}
