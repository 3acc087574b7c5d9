/*
 * Awaitable counterpart of IMigration: Perform runs against the startup context.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public interface IAsyncMigration
    {
        Task Perform(StartupContext startupContext);
    }
}
