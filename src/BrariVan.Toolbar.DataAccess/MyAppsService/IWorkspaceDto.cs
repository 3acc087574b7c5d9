/*
 * Identifies a workspace by a key and a name.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IWorkspaceDto
    {
        string Key { get; }
        string Name { get; }
    }
}
