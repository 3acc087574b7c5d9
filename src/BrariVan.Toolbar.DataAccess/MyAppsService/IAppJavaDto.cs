/*
 * The Java-specific part of an app: its Java version.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppJavaDto
    {
        IJavaVersionDto JavaVersion { get; }
    }
}
