/*
 * Runs migrations for the given startup step asynchronously, using the startup context.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public interface IToolbarMigrationService
    {
        Task PerformMigration(StartupContext startupContext, MigrationStep migrationStep);
    }
}
