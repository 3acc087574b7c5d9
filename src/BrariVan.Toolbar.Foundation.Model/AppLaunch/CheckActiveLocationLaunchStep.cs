/*
 * Launch step for multi-location toolbar apps started without a location. It asks the user to pick
 * a location and writes the choice onto the launch message, where later steps read it. A choice
 * marked to be used always is also saved as the app's default location in the apps cache.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal class CheckActiveLocationLaunchStep : ICheckActiveLocationLaunchStep
    {
        private static readonly ILog Log = LogManager.GetLogger<CheckActiveLocationLaunchStep>();

        private readonly ILocationSelectionService _locationSelectionService;
        private readonly IAppsCache _appsCache;

        public CheckActiveLocationLaunchStep(ILocationSelectionService locationSelectionService, IAppsCache appsCache)
        {
            if (locationSelectionService == null) throw new ArgumentNullException(nameof(locationSelectionService));
            if (appsCache == null) throw new ArgumentNullException(nameof(appsCache));
            _locationSelectionService = locationSelectionService;
            _appsCache = appsCache;
        }

        public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState,
            ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            // Launchables that are not IToolbarApp need no location. Neither do single-location
            // apps, nor messages that already carry a non-blank LocationUrl.
            if (!(launchMessage.Launchable is IToolbarApp app))
                return StepResult.Successful();
            if (!app.IsMultiConfigApp || !string.IsNullOrWhiteSpace(launchMessage.LocationUrl))
                return StepResult.Successful();

            // Only non-editable locations are offered, and the prompt runs inside
            // appLaunchingState.WaitFor.
            var availableLocations = app.Locations.Where(l => !l.IsEditable).ToArray();
            var appName = app.DisplayName;
            var selected = await appLaunchingState.WaitFor(() => _locationSelectionService.
                AskUserToSelectLocation(appName, availableLocations, progressTracker, cancellationToken));

            // LocationSelectionResponse does not override Equals, so this compares against the
            // shared Default instance by reference. A different response with a null Location is
            // caught by the second test.
            if (Equals(selected, LocationSelectionResponse.Default) || selected.Location == null)
            {
                return StepResult.Cancelled($"Cancelling startup. Location is not selected for {appName}");
            }

            if (selected.UseThisLocationAlways)
            {
                // Failing to store the default only logs an error; the launch still goes on with
                // the selected location.
                try
                {
                    _appsCache.ChangeDefaultLocationName(launchMessage.AppKey, selected.Location.Name);
                }
                catch (Exception e)
                {
                    Log.Error($"Failed to set default location for {launchMessage.AppKey}", e);
                }
            }

            launchMessage.LocationUrl = selected.Location.Url;
            launchMessage.LocationName = selected.Location.Name;

            return StepResult.Successful();
        }
    }
}
