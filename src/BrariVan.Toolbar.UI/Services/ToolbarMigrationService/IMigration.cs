/*
 * Synchronous migration whose Perform works on the startup context.
 */
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public interface IMigration
    {
        void Perform(StartupContext startupContext);
    }
}
