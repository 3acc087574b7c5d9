/*
 * Supplies display details and related-application groups for a desktop shell entry point
 * instance. `GetEntryPointDetails` prefers the launch message already stored in the launch
 * repository. When none is stored, it builds an `AutoLaunch` message for the app found in the
 * cache by entry point id and application id, then reads name, title, description, version, image,
 * the maximized flag and the splash flag from that message. `GetRelatedApplications` resolves the
 * same app and wraps its related applications in a single group.
 */
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.Properties;

using GarlaTro.Magneto.MissionControl.Contracts;


namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Provider of application entry point instance details
    /// </summary>
    internal sealed class DesktopShellEntryPointDetailsProvider : IDesktopShellEntryPointDetailsProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellEntryPointDetailsProvider>();

        private readonly IDesktopShellAppsCache _desktopShellAppsCache;

        private readonly IDesktopShellAppLaunchRepository _desktopShellAppLaunchRepository;

        private readonly ILaunchMessageFactory _launchMessageFactory;

        public DesktopShellEntryPointDetailsProvider(IDesktopShellAppsCache desktopShellAppsCache,
            IDesktopShellAppLaunchRepository desktopShellAppLaunchRepository,
            ILaunchMessageFactory launchMessageFactory)
        {
            _desktopShellAppsCache = desktopShellAppsCache;
            _desktopShellAppLaunchRepository = desktopShellAppLaunchRepository;
            _launchMessageFactory = launchMessageFactory;
        }

        public DesktopShellEntryPointDetailsDto GetEntryPointDetails(
            DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance)
        {
            Log.DebugFormat("Retrieving details of entry point instance {0}", applicationEntryPointInstance);

            IDesktopShellAppLaunchMessage launchMessage;

            // A stored message carries the parameters of the launch that actually happened, so it
            // is used in preference to a newly built one.
            if (!_desktopShellAppLaunchRepository.TryGetLaunchMessage(applicationEntryPointInstance,
                    out launchMessage))
            {
                var desktopShellApp = _desktopShellAppsCache.GetEntryPointApp(
                    applicationEntryPointInstance.EntryPoint.EntryPointId,
                    applicationEntryPointInstance.Application.ApplicationId);

                // The direct cast throws `InvalidCastException` if the factory returns a message
                // that is not an `IDesktopShellAppLaunchMessage`.
                launchMessage = (IDesktopShellAppLaunchMessage)_launchMessageFactory.Create(desktopShellApp,
                    new LaunchParameters(LaunchReferrer.AutoLaunch, null, null, null, null, null, null, null, null,
                        false));
            }

            // Launchables that are not web apps leave `webApp` null, so `openMaximized` is false
            // for them.
            var webApp = launchMessage.Launchable as IWebApp;

            // Example: a web app whose `InitialWindowState` is `Maximized` gives true, and any
            // other window state gives false.
            var openMaximized = webApp != null && 
                                webApp.WebAppDetails.InitialWindowState == AppInitialWindowState.Maximized;

            var entryPointDetails = new DesktopShellEntryPointDetailsDto(launchMessage.Name,
                launchMessage.Title, launchMessage.Launchable.Description,
                launchMessage.AppVersion, launchMessage.Launchable.ImageData, openMaximized,
                launchMessage.Launchable.SkipSplashScreen);

            return entryPointDetails;
        }

        public DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] GetRelatedApplications(
            DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance)
        {
            // The entry point id and application id are both needed to pick the entry point's app
            // from the cache.
            var desktopShellApp =
                _desktopShellAppsCache.GetEntryPointApp(applicationEntryPointInstance.EntryPoint.EntryPointId,
                    applicationEntryPointInstance.Application.ApplicationId);

            var relatedApplications = _desktopShellAppsCache.GetRelatedApplications(desktopShellApp);

            // The result always holds exactly one group, titled from resources. Each related app
            // in it carries an empty sub-group array, so the tree stops at two levels.
            return new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[1]
            {
                new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto(
                    Resources.RelatedApplicationsGroupHeader,
                    relatedApplications.Select(x =>
                        new DesktopShellRelatedApplicationDescriptorDto(x.DisplayName, x.AppKey, x.ImageData,
                            new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[0])).ToArray())
            };
        }
    }
}
