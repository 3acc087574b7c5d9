/*
 * Creates the launch state for an entry point instance and links it to its launch message. When no
 * message is given, one is built from the cached entry point app, with the toolbar as referrer and
 * the instance id as the app instance id. The new state is then stored on the message so the
 * runner can reach it.
 */
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using System;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellAppLaunchStateFactory : IDesktopShellAppLaunchStateFactory
    {
        private readonly IDesktopShellAppsCache _desktopShellAppsCache;
        private readonly ILaunchMessageFactory _launchMessageFactory;

        public DesktopShellAppLaunchStateFactory(IDesktopShellAppsCache desktopShellAppsCache, ILaunchMessageFactory launchMessageFactory)
        {
            _desktopShellAppsCache = desktopShellAppsCache;
            _launchMessageFactory = launchMessageFactory;
        }

        public IDesktopShellAppLaunchState Create(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance, IDesktopShellAppLaunchMessage launchMessage = null)
        {
            if (launchMessage is null)
            {
                // Throws InvalidOperationException when the cache has no app for this pair of
                // entry point id and application id.
                var bundleApp = _desktopShellAppsCache.GetEntryPointApp(applicationEntryPointInstance.EntryPoint.EntryPointId,
                    applicationEntryPointInstance.Application.ApplicationId);

                var launchParameters = new LaunchParameters(LaunchReferrer.Toolbar, appInstanceId: applicationEntryPointInstance.EntryPoint.EntryPointInstanceId);
                // The cast throws InvalidCastException if the factory returns a message of another
                // type.
                launchMessage = (IDesktopShellAppLaunchMessage)_launchMessageFactory.Create(bundleApp, launchParameters);
            }

            var state = new DesktopShellAppLaunchState(applicationEntryPointInstance, launchMessage);
            // Without this link the runner rejects the message, since it reads the state from
            // LaunchState.
            launchMessage.LaunchState = state;

            return state;
        }
    }
}
