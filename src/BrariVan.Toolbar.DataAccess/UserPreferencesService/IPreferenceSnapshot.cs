/*
 * A mutable snapshot record identified by id, with its path, owner and sharing flag.
 */
namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IPreferenceSnapshot
    {
        string Name { get; set; }
        bool Shared { get; set; }
        long Id { get; set; }
        string Path { get; set; }
        string Owner { get; set; }
    }
}
