/*
 * A Java toolbar app exposes runtime version and path details, the same type its launch message
 * carries.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java
{
    public interface IJavaApp : IToolbarApp
    {
        IJavaAppLaunchDetails JavaAppLaunchDetails { get; }
    }

    public interface IJavaAppLaunchDetails
    {
        string RuntimeVersion { get; }
        string RuntimePath { get; }
    }
}
