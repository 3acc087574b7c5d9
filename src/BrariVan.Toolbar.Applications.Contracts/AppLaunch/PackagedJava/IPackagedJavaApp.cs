using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava
{
    /// <summary>
    /// A packaged app run on a Java runtime.
    /// </summary>
    public interface IPackagedJavaApp : IPackagedApp
    {
        IJavaAppLaunchDetails JavaAppLaunchDetails { get; }
    }
}
