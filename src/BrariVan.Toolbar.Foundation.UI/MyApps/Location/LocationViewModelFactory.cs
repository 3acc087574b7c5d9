/*
 * Creates a row view model for a given app and location. The apps cache, dialog factory, dialog
 * service and analytics client are shared by every view model it makes. The user message service
 * comes from a delegate invoked on each Create call, so each view model gets whatever that
 * delegate returns at that moment.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.Location
{
    internal class LocationViewModelFactory : ILocationViewModelFactory
    {
        private readonly IAppsCache _appsCache;
        private readonly ILocationDialogViewModelFactory _locationDialogViewModelFactory;
        private readonly IDialogService _dialogService;
        private readonly System.Func<IUserMessageService> _userMessageServiceFactory;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public LocationViewModelFactory(
            IAppsCache appsCache, 
            ILocationDialogViewModelFactory locationDialogViewModelFactory,
            IDialogService dialogService,
            System.Func<IUserMessageService> userMessageServiceFactory,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _appsCache = appsCache;
            _locationDialogViewModelFactory = locationDialogViewModelFactory;
            _dialogService = dialogService;
            _userMessageServiceFactory = userMessageServiceFactory;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        public ILocationViewModel Create(IToolbarApp app, AppLocation location)
        {
            // The delegate is called for each view model rather than once in the constructor, so
            // the service is resolved only when a row is created.
            var userMessageService = _userMessageServiceFactory();
            return new LocationViewModel(app, location, _appsCache, _locationDialogViewModelFactory, _dialogService, userMessageService, _autopushAnalyticServiceClient);
        }
    }
}
