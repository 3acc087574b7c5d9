/*
 * Builds desktop shell launch messages, looking up the app's bundle in the apps cache by its
 * bundle app key to supply the version.
 */
using GarlaTro.Magneto.MissionControl.Contracts;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellAppLaunchMessageFactory : IDesktopShellAppLaunchMessageFactory
    {
        private readonly IDesktopShellAppsCache _desktopShellAppsCache;

        public DesktopShellAppLaunchMessageFactory(IDesktopShellAppsCache desktopShellAppsCache)
        {
            _desktopShellAppsCache = desktopShellAppsCache;
        }

        public IDesktopShellAppLaunchMessage Create(IDesktopShellApp app, LaunchParameters launchParameters)
        {
            // The cache is read at creation time, so the message keeps the bundle version that was
            // current when it was built.
            return new DesktopShellAppLaunchMessage(
                app,
                _desktopShellAppsCache.GetBundleForApp(app.BundleAppKey).Version,
                launchParameters);
        }
    }
}
