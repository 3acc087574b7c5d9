/*
 * Carries one alias string for a package location.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IPackageAliasDto
    {
        string Alias { get; }
    }
}
