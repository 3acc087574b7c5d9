using System.Threading.Tasks;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Runs the migrations due once the local settings are loaded, before anyone signs in.
    /// </summary>
    internal sealed class PerformMigrationsStep : IStartupStep
    {
        private readonly IToolbarMigrationService _toolbarMigrationService;

        public PerformMigrationsStep(IToolbarMigrationService toolbarMigrationService)
        {
            _toolbarMigrationService = toolbarMigrationService;
        }

        public string Description => "Perform migrations";

        public Task Perform(StartupContext startupContext)
        {
            return _toolbarMigrationService.PerformMigration(startupContext, MigrationStep.StartupAfterLocalSettingsLoaded);
        }
    }
}
