/*
 * Carries a pair of application keys that name the source and the target of a migration.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.ApplicationMigration
{
    public class ApplicationMigrationDto
    {
        public string FromAppKey { get; set; }
        public string ToAppKey { get; set; }
    }
}
