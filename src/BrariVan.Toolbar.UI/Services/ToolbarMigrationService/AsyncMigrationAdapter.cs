/*
 * Wraps a synchronous migration so it can run through the asynchronous migration interface, by
 * scheduling its Perform call with the given startup context on the thread pool and returning that
 * task.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class AsyncMigrationAdapter : IAsyncMigration
    {
        private readonly IMigration _migration;

        public AsyncMigrationAdapter(IMigration migration)
        {
            _migration = migration;
        }

        public Task Perform(StartupContext startupContext)
        {
            return TaskHelper.ScheduleOnThreadPool(
                () => _migration.Perform(startupContext));
        }
    }
}
