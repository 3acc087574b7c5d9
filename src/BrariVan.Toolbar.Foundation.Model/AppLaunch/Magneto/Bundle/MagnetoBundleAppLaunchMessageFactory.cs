/*
 * Creates launch messages for bundle apps. Each Create call returns a new message wrapping the
 * given app and parameters, with no caching and no argument checks.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal sealed class MagnetoBundleAppLaunchMessageFactory: IMagnetoBundleAppLaunchMessageFactory
    {
        public IMagnetoBundleAppLaunchMessage Create(IMagnetoBundleApp app, LaunchParameters launchParameters)
        {
            return new MagnetoBundleAppLaunchMessage(app, launchParameters);
        }
    }
}
