/*
 * An entry point of a bundle, identified by its application key.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppDesktopShellBundleEntryPointDto
    {
        string ApplicationKey { get; }
    }
}
