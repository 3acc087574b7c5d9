/*
 * Removes installed package versions that the app's configuration no longer refers to. It
 * processes either every packaged app in the apps cache or a single app by key, inside a routine
 * log scope. For each app it takes the installed packages from the registry and the configured
 * location and version pairs from the app itself, then uninstalls every installed package outside
 * those pairs. Apps whose key is in the extension set are never cleaned.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
    using BrariVan.Toolbar.Applications.Contracts.MyApps;
    using BrariVan.Toolbar.Foundation.Logging;
    using global::Common.Logging;
    using BrariVan.Toolbar.Foundation.ToolbarContext;

    internal sealed class InstalledPackagesCleanupService : IInstalledPackagesCleanupService
    {
        private static readonly ILog Log = LogManager.GetLogger<InstalledPackagesCleanupService>();

        private readonly IInstalledPackagesRegistry _installedPackagesRegistry;

        private readonly IAppsCache _appsCache;

        // app keys of apps which are more like Toolbar extension apps
        private readonly HashSet<string> _extensionAppKeys = new HashSet<string>(new string[] {
            "tb_java_runtime"
        });

        public InstalledPackagesCleanupService(IInstalledPackagesRegistry installedPackagesRegistry, IAppsCache appsCache)
        {
            _installedPackagesRegistry = installedPackagesRegistry;
            _appsCache = appsCache;
        }

        /// <summary>
        /// Apps are handled one after another; each app's uninstalls finish before the next app
        /// starts.
        /// </summary>
        public async Task CleanupAllAppPackages()
        {
            Log.Info("Cleanup all packaged apps called - details in Routine.log");
            using (LogContextExtensions.CreateRoutineScope())
            {
                Log.Info("Cleanup all packaged apps called");
                IEnumerable<IPackagedApp> allPackagedApps = _appsCache.AllApps.OfType<IPackagedApp>();
                foreach (IPackagedApp packagedApp in allPackagedApps)
                {
                    await CleanupAppPackages(packagedApp).ConfigureAwait(false);
                }
            }
        }

        public async Task CleanupAppPackages(string appKey)
        {
            Log.Info("Cleanup packaged app called with " + appKey + " - details in Routine.log");
            using (LogContextExtensions.CreateRoutineScope())
            {
                Log.Info("Cleanup packaged app called with " + appKey);
                var hostApp = _appsCache.GetAppOrNull<IPackagedApp>(appKey);
                // A key that yields no packaged app only logs a warning and returns.
                if (hostApp == null)
                {
                    Log.WarnFormat("Package cleanup requested for {0}, but packaged app with such key was not found", appKey);
                    return;
                }

                await CleanupAppPackages(hostApp);
            }
        }

        private async Task CleanupAppPackages(IPackagedApp hostApp)
        {
            // skip known toolbar extension apps
            if (_extensionAppKeys.Contains(hostApp.AppKey))
            {
                return;
            }

            // gather all the installed packages for said app regardless of the config of the app as it may be mid-upgrade (edge case)
            InstalledPackageCollection installedPackages = _installedPackagesRegistry.GetInstalledPackages(hostApp.AppKey);

            // calculate a list of packages that we want to remove
            var allConfiguredPackages = hostApp.PackageLocations.SelectMany(x => x.Versions).Select(x => new Tuple<string, string>(x.Name, x.PackageVersion))
                .Union(hostApp.PackageLocations.Select(x => new Tuple<string, string>(x.Name, x.PackageVersion)));

            // The pairs come from every version listed under each location plus each location's
            // own PackageVersion; Union removes duplicate pairs because Tuple compares by value.
            // An installed package is kept only when its (LocationName, Version) matches a pair
            // exactly and case-sensitively. For example, with main/1.0, main/1.1 and main/1.2
            // configured and main/1.0 and main/0.9 installed, 1.0 is kept and 0.9 is deleted.
            IPackage[] packagesWeWantToKeep = installedPackages.Join(allConfiguredPackages, x => new Tuple<string, string>(x.LocationName, x.Version), y => y, (x, y) => x).ToArray();
            // Except works here because the kept items are the same instances taken from
            // installedPackages, and it also drops any duplicates the Join produced.
            IPackage[] packagesWeCanDelete = installedPackages.Except(packagesWeWantToKeep).ToArray();

            if (packagesWeCanDelete.Length > 0)
            {
                Log.InfoFormat("Removing the following unpinned installed packages of app '{0}': {1}", hostApp.AppKey, string.Join(", ", packagesWeCanDelete.Select(x => x.Version)));
                // All uninstalls for this app are scheduled on the thread pool together and
                // awaited as a group.
                await TaskHelper.WhenAll(packagesWeCanDelete.Select(x => TaskHelper.ScheduleOnThreadPool(() => x.Uninstall()))).ConfigureAwait(false);
            }
        }
    }
}
