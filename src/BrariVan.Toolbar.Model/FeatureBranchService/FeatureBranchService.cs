/*
 * Lets the user switch the toolbar between builds whose aliases are listed in the cached
 * "tbng_manifest" packaged app. The current branch key is read lazily from ToolbarSettings once
 * and then stays fixed for the instance. The launch methods store or clear the key in settings and
 * then restart with a rewritten command line. A handler on the apps cache raises
 * FeatureBranchesChanged whenever the manifest app is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;

namespace BrariVan.Toolbar.Model.FeatureBranchService
{
    [ManualRegistration]
    public class FeatureBranchService : IFeatureBranchService
    {
        private readonly IAppsCache _appsCache;
        private readonly IRestartToolbarService _restartToolbarService;
        private readonly IToolbarContext _toolbarContext;
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Caches FeatureBranchKey on first use, so settings changes made later are not seen by
        /// this instance; the launch methods follow every change with a restart.
        /// </summary>
        private readonly Lazy<string> _currentFeatureBranchKeyProvider;

        public string CurrentFeatureBranch => _currentFeatureBranchKeyProvider.Value;
        /// <summary>
        /// Starts with an empty handler, so Invoke never runs on a null delegate.
        /// </summary>
        public event Action FeatureBranchesChanged = () => { };

        public FeatureBranchService(
            IAppsCache appsCache,
            IRestartToolbarService restartToolbarService,
            IToolbarContext toolbarContext,
            ISettingsProvider settingsProvider)
        {
            _appsCache = appsCache;
            _restartToolbarService = restartToolbarService;
            _toolbarContext = toolbarContext;
            _settingsProvider = settingsProvider;

            _appsCache.UpdatedApp += OnAppUpdated;

            _currentFeatureBranchKeyProvider = new Lazy<string>(GetFeatureBranchKey);
        }

        private string GetFeatureBranchKey() => _settingsProvider.GetSettings<ToolbarSettings>().FeatureBranchKey;

        private void OnAppUpdated(IToolbarApp app)
        {
            // A null app is ignored, and the key is compared exactly, case-sensitively.
            if (app?.AppKey == "tbng_manifest")
            {
                FeatureBranchesChanged.Invoke();
            }
        }

        public List<string> GetAvailableFeatures()
        {
            var manifest = _appsCache.GetAppOrNull<IPackagedApp>("tbng_manifest");
            // With no cached manifest, an empty list is returned rather than null.
            if (manifest == null)
            {
                return new List<string>();
            }

            // Example: the current manifest is 1.0 with alias a, 1.1 has aliases b and c, 1.2 has
            // c, and the current key is b. Version 1.0 is dropped, which leaves b, c, c. Removing
            // b and then Distinct gives [c]. When CurrentManifest is null, only versions with a
            // null PackageVersion are dropped. The alias checks here are case-sensitive.
            var versionsExceptCurrent = manifest
                .PackageLocations
                .SelectMany(packageLocation => packageLocation.Versions)
                .Where(location => location.PackageVersion != _toolbarContext.CurrentManifest?.VersionString)
                .Where(location => location.Aliases.Any())
                .SelectMany(location => location.Aliases)
                .Where(alias => alias != _currentFeatureBranchKeyProvider.Value)
                .Distinct()
                .ToList();

            return versionsExceptCurrent;
        }

        public async Task LaunchSpecificVersion(string featureBranchKey)
        {
            var manifest = _appsCache.GetApp<IPackagedApp>("tbng_manifest");

            // Alias matching ignores case. Last picks the version that sorts last by
            // PackageVersion, and it throws if no version carries the key, before settings are
            // changed or a restart is requested.
            var featureBranchVersion = manifest.PackageLocations
                                               .SelectMany(packageLocation => packageLocation.Versions)
                                               .Where(location => location.Aliases.Contains(featureBranchKey, StringComparer.InvariantCultureIgnoreCase))
                                               .OrderBy(location => location.PackageVersion)
                                               .Last();

            // The key is saved before the restart so the next run's CurrentFeatureBranch returns
            // it.
            await _settingsProvider.UpdateSettings<ToolbarSettings>(settings =>
            {
                settings.FeatureBranchKey = featureBranchKey;
                return settings;
            });

            await _restartToolbarService.RestartAsync(
                ShutdownReason.FeatureBranchSwitch,
                false,
                null,
                ShutdownMethod.BootsAfterPackageReady,
                null,
                arguments =>
                {
                    // Pins the restart to the chosen package version and drops any TargetVersion
                    // so the two do not conflict.
                    CommandLineArgumentsHelper.AddOrUpdateArgument(arguments, "SpecificVersion", featureBranchVersion.PackageVersion);
                    CommandLineArgumentsHelper.RemoveArgument(arguments, "TargetVersion");
                    return arguments;
                });
        }

        public async Task LaunchActiveVersion()
        {
            // Clearing the key to null makes the next run read no feature branch; the restart only
            // removes SpecificVersion.
            await _settingsProvider.UpdateSettings<ToolbarSettings>(settings =>
            {
                settings.FeatureBranchKey = null;
                return settings;
            });

            await _restartToolbarService.RestartAsync(
                ShutdownReason.FeatureBranchSwitch,
                false,
                null,
                ShutdownMethod.BootsAfterPackageReady,
                null,
                arguments => CommandLineArgumentsHelper.RemoveArgument(arguments, "SpecificVersion"));
        }

        public string GetFeatureBranchManifestVersion(IEnumerable<IPackageLocation> manifestVersions)
        {
            // Returns the version that sorts last among those carrying the current key, ignoring
            // case, or null when none match.
            return manifestVersions
                   .SelectMany(location => location.Versions)
                   .Where(location => location.Aliases.Any() && location.Aliases.Contains(_currentFeatureBranchKeyProvider.Value, StringComparer.InvariantCultureIgnoreCase))
                   .OrderBy(location => location.PackageVersion)
                   .LastOrDefault()
                   ?.PackageVersion;
        }
    }
}
