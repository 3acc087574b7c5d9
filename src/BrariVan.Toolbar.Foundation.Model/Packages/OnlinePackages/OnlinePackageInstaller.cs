/*
 * Installs or updates packages and finds installed ones through a shared task cache keyed by app
 * key, location and version. InstallOrUpdate passes the work to the cache under that key. That
 * work creates the package object, cleans up the app's packages and then runs the full installer
 * into the package's installation directory. FindInstalled awaits a cached install task with the
 * same key if one exists; otherwise it checks the package directly.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.Model.Update;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages
{
    internal sealed class OnlinePackageInstaller : IOnlinePackageInstaller
    {
        private static readonly ILog Log = LogManager.GetLogger<OnlinePackageInstaller>();

        private readonly IPackageFactory _packageFactory;
        private readonly IFullPackageApplicationInstaller _applicationInstaller;
        private readonly IOnlinePackageInstallTaskCache _taskCache;
        private readonly IInstalledPackagesCleanupService _packageCleanupService;

        public OnlinePackageInstaller(IFullPackageApplicationInstaller applicationInstaller,
            IPackageFactory packageFactory,
            IOnlinePackageInstallTaskCache taskCache,
            IInstalledPackagesCleanupService packageCleanupService)
        {
            _packageFactory = packageFactory;
            _taskCache = taskCache;
            _packageCleanupService = packageCleanupService;
            _applicationInstaller = applicationInstaller;
        }

        public async Task<IPackage> InstallOrUpdate(
            OnlinePackageInfo onlinePackageInfo,
            IProgress<IProgressStatus> progressMediator,
            CancellationToken cancellationToken)
        {
            // Both this method and FindInstalled build the key with GetInstallTaskKey, so a lookup
            // can find an install started here. The cache supplies the progress and cancellation
            // values passed to the work.
            return await _taskCache.GetOrStart(
                GetInstallTaskKey(onlinePackageInfo.PackageIdentifier),
                (customProgress, customCancellationToken) =>
                    InstallOrUpdateInternal(onlinePackageInfo, customCancellationToken, customProgress),
                cancellationToken,
                progressMediator)
                .ConfigureAwait(false);
        }

        private static string GetInstallTaskKey(PackageIdentifier packageIdentifier)
        {
            // App "notes", location "GLOBAL" and version "1.2" give "InstallPackage(notes, GLOBAL,
            // 1.2)"; a change to this format affects both methods at once.
            return $"InstallPackage({packageIdentifier.AppKey}, {packageIdentifier.LocationName}, {packageIdentifier.Version})";
        }

        private async Task<IPackage> InstallOrUpdateInternal(OnlinePackageInfo onlinePackageInfo,
            IProgress<IProgressStatus> progressMediator,
            CancellationToken cancellationToken)
        {
            Log.DebugFormat("Checking if application is already installed: {0}.", onlinePackageInfo);
            IPackage package = _packageFactory.Create(onlinePackageInfo.PackageIdentifier.AppKey, onlinePackageInfo.PackageIdentifier.LocationName, onlinePackageInfo.PackageIdentifier.Version);
            // An installed package is not skipped; the method only logs it and installs over it.
            if (package.IsInstalled())
            {
                Log.InfoFormat("Application is already installed: {0}. Installing over existing one", onlinePackageInfo);
            }

            // Cleanup of the app's packages is awaited before the install starts, so it finishes
            // before files are written to the installation directory.
            await _packageCleanupService.CleanupAppPackages(onlinePackageInfo.PackageIdentifier.AppKey).ConfigureAwait(false);

            Log.InfoFormat("Installing to directory {0}: {1}", package.InstallationDirectory, onlinePackageInfo);
            var parameters = new InstallPackageParameters(onlinePackageInfo, package.InstallationDirectory);
            await _applicationInstaller.Install(parameters, progressMediator, cancellationToken).ConfigureAwait(false);
            // Returns the package object created before the install; the method does not read it
            // again afterwards.
            return package;
        }

        public async Task<IPackage> FindInstalled(PackageIdentifier packageIdentifier, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken)
        {
            Log.DebugFormat("Checking if application is installing or already installed: {0}.", packageIdentifier);

            Task<IPackage> installTask = _taskCache.Find(GetInstallTaskKey(packageIdentifier), progressMediator, cancellationToken);

            IPackage packageInstallation = null;
            if (installTask != null)
            {
                Log.InfoFormat("Application in process of installation: {0}.", packageIdentifier);
                // Awaiting rethrows any failure of the install task.
                packageInstallation = await installTask.ConfigureAwait(false);
            }
            else
            {
                Log.InfoFormat("There is no installation task for application: {0}.", packageIdentifier);
                packageInstallation = _packageFactory.Create(packageIdentifier.AppKey, packageIdentifier.LocationName, packageIdentifier.Version);
            }

            // Returns null when the package from the task or from the direct check is not
            // installed.
            return packageInstallation.IsInstalled() ? packageInstallation : null;
        }
    }
}
