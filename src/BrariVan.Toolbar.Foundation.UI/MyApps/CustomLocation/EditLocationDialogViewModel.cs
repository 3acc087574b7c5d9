/*
 * Dialog view model that edits an existing app location and starts out filled with that location's
 * current name and URL. Validation and the apply flow come from the base class. This class
 * supplies the uniqueness rule and decides whether the location may be made the default. It saves
 * the change to the apps cache after logging an analytics event.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    [ManualRegistration]
    class EditLocationDialogViewModel : LocationDialogViewModelBase
    {
        private readonly AppLocation _location;

        public EditLocationDialogViewModel(
            IToolbarApp toolbarApp,
            IAppsCache appsCache, 
            AppLocation location,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
            : base(toolbarApp, appsCache, autopushAnalyticServiceClient)
        {
            _location = location;
            LocationName = location.Name;
            LocationUrl = location.CustomLocationUrl;
        }

        public override string Title => $"{ToolbarApp.DisplayName} - Edit Configuration";

        protected override bool IsNameUnique()
        {
            // Keeping the location's own current name counts as unique, so saving with an
            // unchanged name is allowed. For example, editing "Prod" and leaving it as "Prod"
            // passes even though "Prod" is already in Locations.
            var isForTheSameLocation = _location.Name == LocationName;
            var allOthersAreUnique = ToolbarApp.Locations.All(x => x.Name != LocationName);
            return isForTheSameLocation || allOthersAreUnique;
        }

        public override bool SwitchToThisLocationEnabled => _location != ToolbarApp.DefaultLocation;

        protected override void ApplyLocationChange()
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(
                FeatureCategories.Apps, "Edit Configuration", "Application", LocationName));

            AppsCache.ModifyCustomLocation(ToolbarApp.AppKey, _location, LocationName, LocationUrl);
        }
    }
}
