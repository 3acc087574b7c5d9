/*
 * Builds a fresh launch message for each call from the given packaged Java app and launch
 * parameters, with no state held between calls.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
    internal sealed class PackagedJavaAppLaunchMessageFactory : IPackagedJavaAppLaunchMessageFactory
    {
        public IPackagedJavaAppLaunchMessage Create(IPackagedJavaApp app, LaunchParameters launchParameters)
        {
            return new PackagedJavaAppLaunchMessage(app, launchParameters);
        }
    }
}
