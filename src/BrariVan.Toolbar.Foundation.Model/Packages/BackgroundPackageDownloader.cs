/*
 * Resolves a packaged app's package for a requested version from the apps cache and makes sure it
 * is on disk. It returns the installed copy from the registry when there is one, and otherwise
 * installs it through the package manager with background progress reporting. A missing app, a
 * missing default package location or an unknown version each end in a warning and a null result
 * rather than an exception, so callers must handle null.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;

namespace BrariVan.Toolbar.Foundation.Model.Packages
{
    internal sealed class BackgroundPackageDownloader : IBackgroundPackageDownloader
    {
        private static readonly ILog Log = LogManager.GetLogger<BackgroundPackageDownloader>();

        private readonly IAppsCache _appsCache;
        private readonly IPackageManager _packageManager;
        private readonly IInstalledPackagesRegistry _installedPackagesRegistry;

        public BackgroundPackageDownloader(
            IAppsCache appsCache, 
            IPackageManager packageManager,
            IInstalledPackagesRegistry installedPackagesRegistry)
        {
            _appsCache = appsCache;
            _packageManager = packageManager;
            _installedPackagesRegistry = installedPackagesRegistry;
        }

        /// <summary>
        /// A null version means the default location's own version; any other version is looked up
        /// among that location's Versions. Example: the default location is at 2.0 and version is
        /// 1.5, so Versions is searched for an entry whose PackageVersion equals 1.5 exactly
        /// (culture-invariant, case-sensitive), and null is returned if none matches.
        /// </summary>
        public async Task<IPackage> GetOrDownloadPackage(string appKey, string version = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var app = _appsCache.GetAppOrNull<Applications.Contracts.AppLaunch.PackagedApp.IPackagedApp>(appKey);
            if (app == null)
            {
                Log.WarnFormat("Skip download of {0} because packaged app with such key was not found in cache", appKey);
                return null;
            }

            var package = app.DefaultPackageLocation;
            if (package == null)
            {
                Log.WarnFormat("Skip download of {0} version {1} because there are no packages for this app in cache", appKey, version);
                return null;
            }

            version = version ?? package.PackageVersion;
            if (!string.Equals(package.PackageVersion, version, StringComparison.InvariantCulture))
            {
                package = package.Versions.FirstOrDefault(x => string.Equals(x.PackageVersion, version, StringComparison.InvariantCulture));
            }

            if (package == null)
            {
                Log.WarnFormat("Skip download of {0} version {1} because the package with this version was not found in cache", appKey, version);
                return null;
            }

            // The registry check and the install use app.AppKey as the cache returned it, not the
            // appKey argument. An installed match returns without calling the package manager at
            // all.
            if (_installedPackagesRegistry.IsPackageInstalled(app.AppKey, package.Name, package.PackageVersion))
            {
                Log.InfoFormat("Skip download of {0} version {1} because the package with this version was already downloaded", appKey, version);
                return _installedPackagesRegistry.GetInstalledPackage(app.AppKey, package.Name, package.PackageVersion);
            }

            return await _packageManager.InstallOrUpdatePackage(app.AppKey, package, new BackgroundDownloadProgress(app.AppKey, package.PackageVersion), cancellationToken).ConfigureAwait(false);
        }
    }
}
