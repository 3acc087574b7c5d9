/*
 * A settable name and sharing flag for a snapshot.
 */
namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface ISnapshotSettings
    {
        string Name { get; set; }
        bool Shared { get; set; }
    }
}
