/*
 * Launches Magneto bundle applications, keeping launches in a task cache keyed by bundle app key.
 * A launch requested for an entry point is first turned into a bundle launch message: the bundle
 * app is looked up in the apps cache, multi-instance web parameters are built, and the caller's
 * progress is wrapped so bundle steps appear as entry-point statuses. Both requests then reach the
 * ILaunchMessage overload, which asks the cache to get or start the launch for that key. A started
 * launch runs on the thread pool, waits for the desktop shell's mission control to initialize,
 * attaches the progress to the message and hands it to the app launcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal class MagnetoBundleRepository : IMagnetoBundleRepository
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoBundleRepository>();

        /// <summary>
        /// Launch tasks keyed by bundle app key; both LaunchBundle overloads go through GetOrStart
        /// here, so a launch is obtained by key rather than started directly.
        /// </summary>
        private readonly TaskCache<IMagnetoBundleRunningApplication, IProgressStatus> _bundleLaunchTasksCache =
            new TaskCache<IMagnetoBundleRunningApplication, IProgressStatus>();

        /// <summary>
        /// Factories rather than instances: LaunchBundleInternal calls both factories again each
        /// time a launch actually starts.
        /// </summary>
        private readonly Func<IAppLauncher> _appLauncherFactory;
        private readonly ILaunchMessageFactory _launchMessageFactory;
        private readonly IAppsCache _appsCache;
        private readonly Func<IDesktopShellMissionControl> _desktopShellMissionControlFactory;

        public MagnetoBundleRepository(
            Func<IAppLauncher> appLauncherFactory,
            ILaunchMessageFactory launchMessageFactory,
            IAppsCache appsCache,
            Func<IDesktopShellMissionControl> desktopShellMissionControlFactory)
        {
            _appLauncherFactory = appLauncherFactory;
            _launchMessageFactory = launchMessageFactory;
            _appsCache = appsCache;
            _desktopShellMissionControlFactory = desktopShellMissionControlFactory;
        }

        /// <summary>
        /// Entry-point overload: builds a fresh bundle launch message from the entry point's
        /// BundleAppKey and forwards to the ILaunchMessage overload. Unlike that overload, it does
        /// not replace a null progress; the wrapper calls the caller's progress directly.
        /// </summary>
        public async Task<IMagnetoBundleRunningApplication> LaunchBundle(
            IMagnetoAppLaunchMessage magnetoAppLaunchMessage,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken)
        {
            var bundleKey = magnetoAppLaunchMessage.MagnetoAppLaunchDetails.BundleAppKey;

            Log.Debug($"Requested launch of bundle {bundleKey}");

            var bundleLaunchMessage = GetLaunchMessage(magnetoAppLaunchMessage);

            // Each status reported by the bundle launch goes through
            // ConvertBundleProgressToEntryPointProgress before it reaches the caller's progress.
            var bundleApp = new InlineProgress<IProgressStatus>(value => progress.Report(ConvertBundleProgressToEntryPointProgress(value)));

            return await LaunchBundle(bundleLaunchMessage, bundleApp, cancellationToken);
        }

        public async Task<IMagnetoBundleRunningApplication> LaunchBundle(
            ILaunchMessage bundleLaunchMessage,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken)
        {
            var bundleKey = bundleLaunchMessage.AppKey;

            Log.Debug($"Requested launch of bundle {bundleKey}");

            // The key is the message's AppKey. The start lambda uses the token and progress the
            // cache hands it (ct, p), not the outer ones. A null progress becomes the no-op
            // progress.
            return await _bundleLaunchTasksCache.GetOrStart(
                bundleKey,
                (ct, p) => TaskHelper.ScheduleOnThreadPool(() => LaunchBundleInternal(bundleLaunchMessage, p, ct), ct),
                cancellationToken,
                progress ?? InlineProgress<IProgressStatus>.NoOp);
        }

        private async Task<IMagnetoBundleRunningApplication> LaunchBundleInternal(
            ILaunchMessage bundleLaunchMessage,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken)
        {
            // The launch is not handed to the app launcher until the desktop shell mission control
            // reports it is initialized.
            await _desktopShellMissionControlFactory().Initialized;

            // This mutates the caller's message, so the launcher reports through the progress the
            // cache supplied.
            bundleLaunchMessage.AdditionalLaunchProgress = progress;

            // The cast throws InvalidCastException if the launcher returns any other
            // running-application type for this message.
            return (IMagnetoBundleRunningApplication)await _appLauncherFactory().LaunchAsync(bundleLaunchMessage, cancellationToken);
        }

        private ILaunchMessage GetLaunchMessage(IMagnetoAppLaunchMessage magnetoAppLaunchMessage)
        {
            // Resolves the bundle by key from the apps cache; what happens for an unknown key
            // depends on GetApp.
            var bundleInfo = GetBundleForApp(magnetoAppLaunchMessage.MagnetoAppLaunchDetails.BundleAppKey);

            // The bundle is always opened as a new instance, carrying only the referer and direct-link
            // parameters of the entry point that asked for it.
            var webParameters = new LaunchParameters(
                magnetoAppLaunchMessage.Referer,
                null, null, null,
                magnetoAppLaunchMessage.DirectLinkAppParams,
                LaunchMode.MultiInstance,
                null, null, null,
                true,
                false,
                null,
                true,
                false,
                null,
                null,
                false,
                false,
                false,
                null,
                null,
                null,
                null);

            return _launchMessageFactory.Create(bundleInfo, webParameters);
        }

        private IMagnetoBundleApp GetBundleForApp(string bundleAppKey)
        {
            return _appsCache.GetApp<IMagnetoBundleApp>(bundleAppKey);
        }

        /// <summary>
        /// Maps bundle steps to entry-point statuses; unmatched steps pass through unchanged.
        /// Example: DownloadingDesktopShellUpdate with ProgressPercentage 40 becomes
        /// DownloadingDesktopShellUpdate(40), while the same step with a null percentage fails the
        /// guard and is returned as is.
        /// </summary>
        private static IProgressStatus ConvertBundleProgressToEntryPointProgress(IProgressStatus value)
        {
            switch (value.CurrentStep)
            {
                case ProgressStep.CheckingMagnetoBundleTermsAndConditions:
                    return ProgressStatus.CheckingBundleTermConditions;
                case ProgressStep.CheckingMagnetoBundleAuthentication:
                    return ProgressStatus.CheckingBundleAuthentication;
                case ProgressStep.CheckingDesktopShellUpdate:
                    return ProgressStatus.CheckingForDesktopShellUpdate;
                case ProgressStep.DownloadingDesktopShellUpdate when value.ProgressPercentage != null:
                    return ProgressStatus.DownloadingDesktopShellUpdate(value.ProgressPercentage.Value);
                case ProgressStep.InstallingDesktopShellUpdate:
                    return ProgressStatus.InstallingDesktopShellUpdate;
                case ProgressStep.StartingMagnetoShell:
                    return ProgressStatus.InitializingDesktopShell;
                default:
                    return value;
            }
        }
    }
}
