/*
 * Pairs a Java version string with a path.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IJavaVersionDto
    {
        string Version { get; }
        string Path { get; }
    }
}
