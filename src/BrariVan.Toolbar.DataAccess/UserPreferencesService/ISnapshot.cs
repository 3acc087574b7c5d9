/*
 * A stored snapshot whose content arrives as a Base64 string, with its schema, name, owner and
 * sharing flag.
 */
namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface ISnapshot
    {
        long Id { get; }
        string ContentBase64 { get; }
        string Schema { get; }
        string Name { get; }
        string Owner { get; }
        bool Shared { get; }
    }
}
