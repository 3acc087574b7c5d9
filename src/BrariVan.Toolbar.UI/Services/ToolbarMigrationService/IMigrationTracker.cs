/*
 * Migration tracker: async load and save of state, a per-migration run check, and recording of
 * completed runs.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public interface IMigrationTracker
    {
        Task LoadAsync();
        
        Task SaveAsync();

        bool ShouldPerformMigration(MigrationContext context, IMigrationMeta meta);

        Task MigrationPerformed(MigrationContext context, IMigrationMeta meta);
    }
}
