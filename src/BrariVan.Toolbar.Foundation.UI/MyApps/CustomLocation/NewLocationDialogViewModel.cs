/*
 * Dialog view model for adding a location to an app, starting with the app's default
 * custom-location URL and an empty name. Switching to the new location is always offered. On Apply
 * it logs an analytics event and adds the location to the apps cache.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    [ManualRegistration]
    class NewLocationDialogViewModel : LocationDialogViewModelBase
    {
        public NewLocationDialogViewModel(IToolbarApp toolbarApp, IAppsCache appsCache,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
            : base(toolbarApp, appsCache, autopushAnalyticServiceClient)
        {
            LocationUrl = toolbarApp.GetDefaultUrlForCustomLocation();
        }

        public override string Title => $"{ToolbarApp.DisplayName} - Create a New Configuration";

        public override bool SwitchToThisLocationEnabled => true;

        protected override void ApplyLocationChange()
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(
                FeatureCategories.Apps, "Create Configuration", "Application", LocationName));

            AppsCache.AddCustomLocation(ToolbarApp.AppKey, LocationName, LocationUrl);
        }

        protected override bool IsNameUnique()
        {
            // Any existing location with the same name, the default included, makes the name a
            // duplicate, and the comparison is case-sensitive.
            return ToolbarApp.Locations.All(x => x.Name != LocationName);
        }
    }
}
