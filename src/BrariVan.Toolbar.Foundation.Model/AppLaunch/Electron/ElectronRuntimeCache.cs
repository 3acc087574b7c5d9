/*
 * Resolves Electron runtime aliases to versions of one runtime package in the apps cache, installs
 * the resolved version on demand for launches, and preloads runtimes in the background for a fixed
 * set of apps. Initialize loads the update preferences and hooks shutdown, and
 * InitializeBackgroundPreload then reacts to every apps cache update. Background installs wait a
 * random number of minutes, are deduplicated by package version and are cancelled on toolbar
 * shutdown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.Model.Update;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    [UsedImplicitly, ManualRegistration]
    internal sealed class ElectronRuntimeCache : IElectronRuntimeCache, IElectronRuntimeRemoveService, IToolbarApplicationService
    {
        private const string ElectronRuntimeAppId = "AutobahnElectron";

        /// <summary>
        /// Only apps with these keys, compared case-sensitively, trigger a background runtime
        /// download.
        /// </summary>
        private static readonly string[] BackgroundPreloadAllowedAppKeys = {"ElectronNotifier", "Pandora"};

        private static readonly ILog Log = LogManager.GetLogger<ElectronRuntimeCache>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IAppsCache _appsCache;
        private readonly IPackageManager _packageManager;
        private readonly IAutoUpdatePreferencesProvider _autoUpdatePreferencesProvider;
        private readonly IInstalledPackagesRegistry _installedPackagesRegistry;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly IPackageFactory _packageFactory;

        /// <summary>
        /// Versions already scheduled for background install, checked and filled under a lock on
        /// the set. Entries are never removed, so each version is scheduled at most once per
        /// instance.
        /// </summary>
        private readonly HashSet<string> _installingVersions = new HashSet<string>();
        private readonly Random _random = new Random();
        private readonly CancellationTokenSource _backgroundDownloadCancellation = new CancellationTokenSource();

        /// <summary>
        /// Default preferences apply until Initialize replaces them with the stored ones.
        /// </summary>
        private AutoUpdatePreferences _preferences = new AutoUpdatePreferences();

        public ElectronRuntimeCache(IToolbarContext toolbarContext, IAppsCache appsCache, IPackageManager packageManager,
            IAutoUpdatePreferencesProvider autoUpdatePreferencesProvider, IInstalledPackagesRegistry installedPackagesRegistry,
            ITimedTaskFactory timedTaskFactory, IPackageFactory packageFactory)
        {
            _toolbarContext = toolbarContext;
            _appsCache = appsCache;
            _packageManager = packageManager;
            _autoUpdatePreferencesProvider = autoUpdatePreferencesProvider;
            _installedPackagesRegistry = installedPackagesRegistry;
            _timedTaskFactory = timedTaskFactory;
            _packageFactory = packageFactory;
        }

        public async Task Initialize()
        {
            _preferences = await _autoUpdatePreferencesProvider.GetAutoUpdatePreferences();
            _toolbarContext.ToolbarShuttingDown += _ => _backgroundDownloadCancellation.Cancel();
        }

        public void InitializeBackgroundPreload()
        {
            _appsCache.Updated += OnAppsCacheUpdated;
            // Runs once right away so apps already in the cache are considered without waiting for
            // the first update event.
            OnAppsCacheUpdated();
        }

        public async Task<IElectronRuntime> GetOrInstallRuntime(string alias, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            var packageLocation = GetRuntimePackageLocation(alias);
            // Every launch awaits the install or update of the resolved version, reporting through
            // a wrapper around the caller's progress.
            var runtimeInstallationProgress = new RuntimeInstallationProgress(progress);
            
            var package = await _packageManager
                .InstallOrUpdatePackage(appKey: ElectronRuntimeAppId, packageLocation: packageLocation, progressMediator: runtimeInstallationProgress, cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            var runtimeExecutable = packageLocation.ExecutableName;
            // A package location without an executable name falls back to electron.exe.
            if (string.IsNullOrEmpty(runtimeExecutable))
            {
                runtimeExecutable = "electron.exe";
            }

            return new ElectronRuntime(runtimeExecutable, package);
        }

        /// <summary>
        /// Builds a package object for the version the alias resolves to, without an installation
        /// directory, and uninstalls it.
        /// </summary>
        public void TryToRemoveRuntime(string alias)
        {
            var packageLocation = GetRuntimePackageLocation(alias);

            var package = _packageFactory.Create(
                appKey: ElectronRuntimeAppId,
                locationName: packageLocation.Name,
                version: packageLocation.PackageVersion,
                installationDirectory: null);
            
            package.Uninstall();
        }

        private void OnAppsCacheUpdated()
        {
            try
            {
                // With background downloads disabled in the preferences, nothing is scheduled.
                if (_preferences.DisableBackgroundUpdateDownload)
                {
                    return;
                }

                // For example, two allowed apps on one alias yield a single location, and a
                // version already in the installed-packages registry is dropped.
                var packageLocations = _appsCache.AllApps.OfType<IElectronApp>()
                    .Where(app => BackgroundPreloadAllowedAppKeys.Contains(app.AppKey))
                    .Select(electronApp => electronApp.ElectronRuntimeAlias)
                    .Distinct()
                    .Select(GetRuntimePackageLocation)
                    .Where(packageLocation => !_installedPackagesRegistry.IsPackageInstalled(
                        appKey: ElectronRuntimeAppId,
                        locationName: packageLocation.Name,
                        version: packageLocation.PackageVersion))
                    .ToArray();

                if (packageLocations.Length == 0)
                {
                    return;
                }

                foreach (var packageLocation in packageLocations)
                {
                    // Check and add happen under one lock, so two concurrent updates cannot both
                    // schedule the same version.
                    lock (_installingVersions)
                    {
                        if (_installingVersions.Contains(packageLocation.PackageVersion))
                        {
                            continue;
                        }

                        _installingVersions.Add(packageLocation.PackageVersion);
                    }

                    // Started without awaiting so the event handler returns at once, and the
                    // helper is handed the log and a message naming the version.
                    TaskHelper.IgnoreAwait(InstallRuntimeInBackground(packageLocation), Log, "Exception while installing Electron run-time version {0} in background", packageLocation.PackageVersion);
                }
            }
            catch (Exception ex)
            {
                // Any failure in this handler is logged here instead of reaching whoever raised
                // the update event.
                Log.ErrorFormat("Exception on handling application cache change event", ex);
            }
        }

        private async Task InstallRuntimeInBackground(IPackageLocation packageLocation)
        {
            try
            {
                // Negative values are clamped to zero and a maximum below the minimum is raised to
                // it. Random.Next excludes its upper bound, so 5 and 30 give 5 to 29 minutes, and
                // equal bounds give exactly that value.
                var minMin = Math.Max(0, _preferences.MinDelayBeforeBackgroundUpdateInMinutes);
                var maxMin = Math.Max(minMin, _preferences.MaxDelayBeforeBackgroundUpdateInMinutes);
                var delay = _random.Next(minMin, maxMin);

                Log.InfoFormat("Scheduling background download of Electron run-time version {0} in {1} minutes", packageLocation.PackageVersion, delay);

                await _timedTaskFactory
                    .Delay(TimeSpan.FromMinutes(delay), _backgroundDownloadCancellation.Token)
                    .ConfigureAwait(false);

                var backgroundDownloadProgress = new BackgroundDownloadProgress(ElectronRuntimeAppId, packageLocation.PackageVersion);

                // The download uses the shutdown token, so toolbar shutdown stops it as well as
                // the delay.
                await _packageManager
                    .InstallOrUpdatePackage(ElectronRuntimeAppId, packageLocation, backgroundDownloadProgress, _backgroundDownloadCancellation.Token)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (_backgroundDownloadCancellation.IsCancellationRequested)
            {
                // Only cancellation after shutdown is swallowed, and any other exception ends the
                // task and is left to the fire-and-forget helper.
                Log.InfoFormat("Cancelled background download for Electron run-time version {0}", packageLocation.PackageVersion);
            }
        }

        /// <summary>
        /// Returns the first version whose aliases contain the alias, ignoring case, or the default
        /// package location when none matches, so an unknown alias resolves to the default runtime.
        /// A missing default location throws.
        /// </summary>
        private IPackageLocation GetRuntimePackageLocation(string alias)
        {
            var app = _appsCache.GetApp<IPackagedApp>(ElectronRuntimeAppId);
            var runtimePackage = app.DefaultPackageLocation;

            if (runtimePackage == null)
            {
                throw new InvalidOperationException("There are no Electron run-time packages");
            }

            return runtimePackage.Versions.FirstOrDefault(x => x.Aliases.Contains(alias, StringComparer.InvariantCultureIgnoreCase)) ?? runtimePackage;
        }
    }
}
