/*
 * Carries the step being run, the session user's name (null when there is no session) and the
 * toolbar version, which the tracker records with each performed migration.
 */
namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public class MigrationContext
    {
        public MigrationContext(MigrationStep step, string userName, string version)
        {
            Step = step;
            UserName = userName;
            Version = version;
        }

        public MigrationStep Step { get; private set; }

        public string UserName { get; private set; }

        public string Version { get; private set; }
    }
}
