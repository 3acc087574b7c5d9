/*
 * Builds OnlinePackageInfo values from a launch message, a packaged app, an app key or a package
 * identifier, looking apps up in the apps cache by key. Most overloads go through the private
 * four-argument Create, which picks a package location and takes the location's name, version, URL
 * and verification data from it. When no location is found, the caller's version and optional path
 * are used. A null source makes OnlinePackageInfo fall back to its default server path.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages
{
    internal class OnlinePackageInfoFactory : IOnlinePackageInfoFactory
    {
        private readonly IAppsCache _appsCache;
        private readonly IToolbarContext _toolbarContext;

        public OnlinePackageInfoFactory(IAppsCache appsCache, IToolbarContext toolbarContext)
        {
            _appsCache = appsCache;
            _toolbarContext = toolbarContext;
        }

        public OnlinePackageInfo Create(IPackagedAppLaunchMessage launchMessage)
        {
            IPackagedAppLaunchDetails launchDetails = launchMessage.GetLaunchDetails();

            // A source with size and hash is built only when the launch details carry verification
            // info; otherwise PackageUrl is not used and the default server path applies.
            return new OnlinePackageInfo(
                appKey: launchMessage.AppKey,
                location: launchMessage.LocationName,
                version: launchDetails.PackageVersion,
                needsChecksumVerification: launchMessage.IsChecksumVerificationNecessary,
                source: launchDetails.PackageVerificationInfo == null ? null : new FileDownloadSourceInfo(
                    uri: new Uri(launchDetails.PackageUrl, UriKind.RelativeOrAbsolute),
                    length: launchDetails.PackageVerificationInfo.PackageSizeBytes,
                    hash: new ContentHash(launchDetails.PackageVerificationInfo.PackageHashAlgorithm, launchDetails.PackageVerificationInfo.PackageHash)));
        }

        public OnlinePackageInfo Create(IPackagedApp packagedApp)
        {
            IPackageLocation defaultPackageLocation = packagedApp.DefaultPackageLocation;
            return Create(packagedApp, defaultPackageLocation);
        }

        public OnlinePackageInfo Create(IPackagedApp packagedApp, IPackageLocation specificPackageLocation)
        {
            return Create(packagedApp, specificPackageLocation, null, null);
        }

        public OnlinePackageInfo Create(string appKey, IPackageLocation specificPackageLocation)
        {
            var packagedApp = _appsCache.GetApp<IPackagedApp>(appKey);
            return Create(packagedApp, specificPackageLocation);
        }

        public OnlinePackageInfo Create(string appKey, string specificVersion, string specificPath = null)
        {
            var packagedApp = _appsCache.GetApp<IPackagedApp>(appKey);
            // No location is passed, so a location is searched for by version in
            // GetSpecificPackageLocation.
            return Create(packagedApp, null, specificVersion, specificPath);
        }

        public OnlinePackageInfo Create(PackageIdentifier packageIdentifier)
        {
            var app = _appsCache.GetApp<IPackagedApp>(packageIdentifier.AppKey);
            // The app key comes from the cached app and the checksum flag from its settings. No
            // source is given, so the default server path for the identifier's location and
            // version is used.
            return new OnlinePackageInfo(app.AppKey, packageIdentifier.LocationName, packageIdentifier.Version,
              app.IsChecksumVerificationNecessary, null);
        }

        public OnlinePackageInfo Create(string appKey)
        {
            var packagedApp = _appsCache.GetApp<IPackagedApp>(appKey);
            // Passing the default location as the specific one skips the search, so the default
            // location's own version and URL are used.
            return Create(packagedApp, packagedApp.DefaultPackageLocation);
        }

        private OnlinePackageInfo Create(IPackagedApp packagedApp, IPackageLocation specificPackageLocation, string specificVersion, string specificPath = null)
        {
            IPackageLocation effectivePackageLocation = GetSpecificPackageLocation(packagedApp, specificPackageLocation, specificVersion);
            var defaultPackageLocation = packagedApp.DefaultPackageLocation;

            // The name falls back to the default location when none was found, and the version
            // falls back to specificVersion; with no match for "2.1", the result has the default
            // location's name and version "2.1".
            return new OnlinePackageInfo(packagedApp.AppKey, (effectivePackageLocation ?? defaultPackageLocation).Name, effectivePackageLocation?.PackageVersion ?? specificVersion,
                packagedApp.IsChecksumVerificationNecessary, CreateFileDownloadInfo(effectivePackageLocation, specificPath));
        }

        /// <summary>
        /// Returns the given location as is; otherwise searches by version, first in the location
        /// named by the toolbar context (or "GLOBAL" if that is absent), then across all of the
        /// app's locations.
        /// </summary>
        private IPackageLocation GetSpecificPackageLocation(IPackagedApp packagedApp, IPackageLocation specificPackageLocation, string specificVersion)
        {
            if (specificPackageLocation != null)
            {
                return specificPackageLocation;
            }

            string packageLocationName = _toolbarContext.Location.ToolbarPackageLocationName;
            var globalPackageLocationPlace = packagedApp.PackageLocations.FirstOrDefault(location => location.Name == packageLocationName);

            if (globalPackageLocationPlace == null)
            {
                globalPackageLocationPlace = packagedApp.PackageLocations.FirstOrDefault(location => location.Name == "GLOBAL");
            }

            // Version entries are checked before the location itself, so an entry with the
            // requested version wins over the location record.
            var globalPackageVersion = globalPackageLocationPlace?.Versions.Concat(new[] { globalPackageLocationPlace })
                .FirstOrDefault(location => location.PackageVersion == specificVersion);

            if (globalPackageVersion == null)
            {
                // Fallback over all locations: every location's version entries first, then the
                // locations themselves; the result may still be null.
                globalPackageVersion = packagedApp.PackageLocations
                    .SelectMany(location => location.Versions)
                    .Concat(packagedApp.PackageLocations)
                    .FirstOrDefault(location => location.PackageVersion == specificVersion);
            }

            return globalPackageVersion;
        }

        private FileDownloadSourceInfo CreateFileDownloadInfo(IPackageLocation packageLocation = null, string specificPath = null)
        {
            // Null makes OnlinePackageInfo use its default server path.
            if (packageLocation == null && specificPath == null)
            {
                return null;
            }

            if (packageLocation != null)
            {
                // Size and hash stay null when the location has no verification info, giving a
                // source with only the URL.
                long? sizeInBytes = null;
                ContentHash contentHash = null;

                PackageVerificationInfo packageVerificationInfo = packageLocation.PackageVerificationInfo;
                if (packageVerificationInfo != null)
                {
                    sizeInBytes = packageVerificationInfo.PackageSizeBytes;
                    contentHash = new ContentHash(packageVerificationInfo.PackageHashAlgorithm, packageVerificationInfo.PackageHash);
                }

                return new FileDownloadSourceInfo(new Uri(packageLocation.Url, UriKind.RelativeOrAbsolute), sizeInBytes, contentHash);
            }

            // Reached only with a path and no location; this source has no size or hash.
            return new FileDownloadSourceInfo(new Uri(specificPath, UriKind.RelativeOrAbsolute));
        }
    }
}
