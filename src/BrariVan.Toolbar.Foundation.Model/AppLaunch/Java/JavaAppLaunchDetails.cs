using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// The Java runtime a launch should use, as the app details name it.
    /// </summary>
    public sealed class JavaAppLaunchDetails : IJavaAppLaunchDetails
    {
        public JavaAppLaunchDetails(string runtimeVersion, string runtimePath)
        {
            RuntimeVersion = runtimeVersion;
            RuntimePath = runtimePath;
        }

        public string RuntimeVersion { get; }
        public string RuntimePath { get; }
    }
}
