/*
 * Builds the create and edit location dialog view models and passes each one the apps cache and
 * analytics client this factory was constructed with. CreateNew returns a dialog for adding a
 * location to the given app. CreateEdit returns one filled in from the given location of that app.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    class LocationDialogViewModelFactory : ILocationDialogViewModelFactory
    {
        private readonly IAppsCache _appsCache;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public LocationDialogViewModelFactory(
            IAppsCache appsCache,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _appsCache = appsCache;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        public ILocationDialogViewModel CreateNew(IToolbarApp toolbarApp)
        {
            return new NewLocationDialogViewModel(toolbarApp, _appsCache, _autopushAnalyticServiceClient);
        }

        public ILocationDialogViewModel CreateEdit(IToolbarApp toolbarApp, AppLocation location)
        {
            return new EditLocationDialogViewModel(toolbarApp, _appsCache, location, _autopushAnalyticServiceClient);
        }
    }
}
