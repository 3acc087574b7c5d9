/*
 * Supplies the TabDescriptor for one preferences tab.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IPreferencesTabProvider
    {
        TabDescriptor GetTabDescriptor();
    }
}
