/*
 * Mutable record of whether one workspace, named by its id, was migrated.
 */
namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public class WorkspaceMigrationDto
    {
        public bool Migrated { get; set; }

        public string WorkspaceId { get; set; }
    }
}
