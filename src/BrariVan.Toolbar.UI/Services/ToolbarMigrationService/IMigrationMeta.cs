/*
 * Migration metadata: identifier, startup step it runs in, how often it recurs, and exception
 * policy.
 */
namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService
{
    public interface IMigrationMeta
    {
        string Id { get; }
        MigrationStep Step { get; }
        MigrationOccurrence Occurrence { get; }
        MigrationErrorTolerance ErrorTolerance { get; }
    }
}
