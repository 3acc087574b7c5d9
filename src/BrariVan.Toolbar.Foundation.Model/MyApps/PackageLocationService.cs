/*
 * Chooses which package to launch for a packaged app, given an optional alias. The default
 * location is returned when the alias is empty, when the default carries the alias itself, or when
 * no entry in its Versions carries it. Otherwise the first version that lists the alias is
 * returned.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    [ManualRegistration]
    sealed class PackageLocationService : IPackageLocationService
    {
        private static readonly ILog Log = LogManager.GetLogger<PackageLocationService>();

        public IPackageLocation GetPackageLocation(IPackagedApp app, string alias = null)
        {
			// The explicit cast throws if DefaultLocation is not an IPackageLocation.
			IPackageLocation defaultLocation = (IPackageLocation)app.DefaultLocation;

			if (string.IsNullOrEmpty(alias))
				{
					Log.Warn($"Alias is empty. Using active package instead - {defaultLocation}");
					return defaultLocation;
				}

			if (defaultLocation.Aliases.Contains(alias))
				{
					Log.Info($"Alias '{alias}' is assigned to active package. Using it - {defaultLocation}");
					return defaultLocation;
				}

				// Only the default's Versions are searched, and the first match wins when several
				// versions share an alias.
				IPackageLocation packageWithAlias  =	defaultLocation.Versions.FirstOrDefault(x => x.Aliases.Contains(alias));

				if (packageWithAlias == null)
				{
					Log.WarnFormat($"Cannot find package with alias '{alias}'. Using active package instead - {defaultLocation}");
					return defaultLocation;
				}

				Log.Info($"Alias '{alias}' found in package {packageWithAlias}");
				return packageWithAlias;
        }
    }
}
