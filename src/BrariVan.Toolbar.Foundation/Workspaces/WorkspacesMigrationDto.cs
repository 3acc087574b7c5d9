/*
 * Overall migration flag together with the per-workspace migration results.
 */
namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public class WorkspacesMigrationDto
    {
        public bool Migrated { get; set; }

        public WorkspaceMigrationDto[] MigratedWorkspaces { get; set; }
    }
}
