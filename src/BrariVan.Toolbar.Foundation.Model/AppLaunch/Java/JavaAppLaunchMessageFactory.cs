using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// Creates a new message on every call; nothing is cached or shared between launches.
    /// </summary>
    internal sealed class JavaAppLaunchMessageFactory : IJavaAppLaunchMessageFactory
    {
        public IJavaAppLaunchMessage Create(IJavaApp app, LaunchParameters launchParameters)
        {
            return new JavaAppLaunchMessage(app, launchParameters);
        }
    }
}
