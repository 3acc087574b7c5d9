/*
 * Chooses where the toolbar package info is loaded from at startup and checks the version string
 * that comes back. The default location is asked first. If it gives no details, fault tolerance is
 * not disabled and no custom toolbar uri is set, the fallback locations are queried in parallel,
 * and internal ones win over external ones. When nothing is found, a proxy error or a timeout at a
 * non-Radianz default location ends in null. Otherwise the package info cached in local storage is
 * used and safe mode is signalled. A non-null result whose version does not parse makes
 * SelectAccessibleLocation throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services
{
    internal sealed class LocationSelectionService : ILocationSelectionService
    {
        private readonly IAutoUpdateServiceClient _autoUpdateServiceClient;
        private readonly ILocationProvider _locationProvider;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IToolbarContextWriter _toolbarContextWriter;

        private static readonly ILog Log = LogManager.GetLogger<LocationSelectionService>();

        public LocationSelectionService(IAutoUpdateServiceClient autoUpdateServiceClient, ILocationProvider locationProvider, 
            ICommandLineArguments commandLineArguments, IToolbarContextWriter toolbarContextWriter)
        {
            _autoUpdateServiceClient = autoUpdateServiceClient;
            _locationProvider = locationProvider;
            _commandLineArguments = commandLineArguments;
            _toolbarContextWriter = toolbarContextWriter;
        }

        public async Task<LocationSelectionResult> SelectAccessibleLocation(ToolbarStartupService.StartupContext startupContext)
        {
            var location = startupContext.ToolbarContext.Location;
            var selectedLocation = await TrySelectLocation(location, startupContext.LastLoginName);

            // Cached results are checked as well; a null result passes unchecked and is returned
            // as null.
            ValidateTargetVersion(selectedLocation);

            return selectedLocation;
        }

        private async Task<LocationSelectionResult> TrySelectLocation(ILocation defaultLocation, string lastLoginName)
        {
            Log.InfoFormat("Loading toolbar package from default location '{0}' for '{1}'", defaultLocation.Name, lastLoginName);
            // Unlike the fallback path, this call has no try/catch, so an exception from the
            // default location reaches the caller. The second argument is true here and false for
            // fallback locations.
            var autoUpdateResult = await _autoUpdateServiceClient.TryGetToolbarUpdateInfo(defaultLocation, true, lastLoginName, _commandLineArguments.SpecificVersion);
            var packageInfo = autoUpdateResult.AutoUpdateDetails;
            if (packageInfo != null)
            {
                Log.Info("Loading toolbar package from default location was successful");
                return new LocationSelectionResult(defaultLocation, packageInfo);
            }

            Log.Info("Loading toolbar package from default location has failed");

            // The checks run in order, so a custom uri is only reported when fault tolerance is
            // on. Both of these branches still go on to the cache checks below.
            if (_commandLineArguments.DisableFaultTolerance)
            {
                Log.Info("Fallback locations disabled");
            }
            else if (_commandLineArguments.ToolbarServerUri != null)
            {
                Log.Info("Fallback not applied - custom Toolbar uri used");
            }
            else
            {
                Log.Info("Trying fallback locations");
                var fallbackLocations = _locationProvider.GetFallbackLocations(defaultLocation);
                // Both tasks start before either is awaited, so internal and external locations
                // are queried at the same time.
                var internalLocationsTask = LoadPackageFromOneOfLocations(fallbackLocations.Where(x => x.IsInternal), lastLoginName);
                var externalLocationTask = LoadPackageFromOneOfLocations(fallbackLocations.Where(x => !x.IsInternal), lastLoginName);

                // Internal is awaited first and external only when internal gives null. For
                // example, if internal fails after 2 s and external succeeds after 1 s, the
                // external result is returned at about 2 s.
                var locationToolbarInfo = await internalLocationsTask ?? await externalLocationTask;
                if (locationToolbarInfo != null)
                {
                    Log.Info("Trying fallback locations succeeded!");
                    return locationToolbarInfo;
                }
                Log.Info("All fallback locations failed");
            }

            // These checks use the default location's result, not any fallback result.
            if (autoUpdateResult.ResultType == AutoUpdateResultType.ProxyError)
            {
                Log.Info("Cache not used - proxy error got");
                return null;
            }

            if (!defaultLocation.IsRadianz && autoUpdateResult.ResultType == AutoUpdateResultType.Timeout)
            {
                Log.Info("Cache not used - timeout got");
                return null;
            }

            // This can be null when local storage holds nothing, yet safe mode is still announced
            // on the next line.
            var cachedLocationToolbarInfo = await GetLocalToolbarPackage(defaultLocation);
            Log.InfoFormat("SAFE MODE: package info loaded from local storage: {0}", cachedLocationToolbarInfo?.AutoUpdateDetails);
            _toolbarContextWriter.NotifyToolbarSafeModeOn();
            return cachedLocationToolbarInfo;
        }

        private static void ValidateTargetVersion(LocationSelectionResult selectedLocation)
        {
            if (selectedLocation != null)
            {
                // Version.TryParse needs at least major.minor, so "5.1" passes and "5" throws.
                if (!Version.TryParse(selectedLocation.AutoUpdateDetails.Version, out _))
                {
                    throw new ApplicationException("Server returned an invalid version number for Toolbar: " + selectedLocation.AutoUpdateDetails.Version);
                }
            }
        }

        private async Task<LocationSelectionResult> LoadPackageFromOneOfLocations(IEnumerable<ILocation> locations, string lastLoginName)
        {
            locations = locations.ToArray();
            // With no locations, null is returned at once and no tasks are started.
            if (!(locations?.Any() == true)) return null;

            // The first non-null result completes this source; later successes lose the
            // TrySetResult race and are dropped.
            var firstFoundLocation = new TaskCompletionSource<LocationSelectionResult>();

#pragma warning disable VSTHRD110 // Observe result of async calls
            var tasks = locations
                .Select((x) => TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    // Exceptions are caught inside this call, so a failing location counts the
                    // same as one with no package.
                    var locationToolbarInfo = await LoadToolbarPackageForFallbackLocation(x, lastLoginName);
                    if (locationToolbarInfo != null)
                    {
                        firstFoundLocation.TrySetResult(locationToolbarInfo);
                    }
                }))
                .ToArray();

            // This runs only after every task has finished. It can set null only if no location
            // succeeded, so with three locations null means all three gave nothing.
            TaskHelper.IgnoreAwait(Task.Factory.ContinueWhenAll(tasks, _ => firstFoundLocation.TrySetResult(null)));
#pragma warning restore VSTHRD110 // Observe result of async calls

            return await firstFoundLocation.Task;
        }

        private async Task<LocationSelectionResult> LoadToolbarPackageForFallbackLocation(ILocation location, string lastLoginName)
        {
            try
            {
                var autoUpdateResult = await _autoUpdateServiceClient.TryGetToolbarUpdateInfo(location, false, lastLoginName, _commandLineArguments.SpecificVersion);
                var packageInfo = autoUpdateResult.AutoUpdateDetails;
                return packageInfo != null ? new LocationSelectionResult(location, packageInfo) : null;
            }
            catch (Exception ex)
            {
                Log.InfoFormat("Loading of toolbar package for location '{0}' has failed.", ex, location.Name);
                return null;
            }
        }

        private async Task<LocationSelectionResult> GetLocalToolbarPackage(ILocation location)
        {
            try
            {
                var autoUpdateInfo = await _autoUpdateServiceClient.TryLoadingToolbarUpdateInfoFromLocalStorage();
                return autoUpdateInfo != null ? new LocationSelectionResult(location, autoUpdateInfo) : null;
            }
            catch (Exception ex)
            {
                Log.InfoFormat("Timeout exception was happened while connection to '{0}' location", ex, location.Name);
                return null;
            }
        }
    }
}
