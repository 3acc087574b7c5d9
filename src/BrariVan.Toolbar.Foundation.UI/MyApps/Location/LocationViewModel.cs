/*
 * Row view model for one location of an app that exposes its name, whether it is the default,
 * whether it is editable, and commands that act on it. Making it the default, editing it and
 * confirmed deletion go through the apps cache or the dialog service. Analytics events are logged
 * for the default toggle and for a confirmed delete. Deletion comes in two forms: one asks the
 * user first, and the other removes the location straight away.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.Location
{
    class LocationViewModel : NotifyPropertyChanged, ILocationViewModel
    {
        private readonly IToolbarApp _app;
        private readonly AppLocation _location;
        private readonly IAppsCache _appsCache;
        private readonly ILocationDialogViewModelFactory _locationDialogViewModelFactory;
        private readonly IDialogService _dialogService;
        private readonly IUserMessageService _userMessageService;
        private readonly AwaitableActionCommand _deleteLocationCommand;
        private readonly ActionCommand _deleteLocationWithoutConfirmationCommand;

        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public LocationViewModel(
            IToolbarApp app,
            AppLocation location,
            IAppsCache appsCache, 
            ILocationDialogViewModelFactory locationDialogViewModelFactory,
            IDialogService dialogService,
            IUserMessageService userMessageService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _app = app;
            _location = location;
            _appsCache = appsCache;
            _locationDialogViewModelFactory = locationDialogViewModelFactory;
            _dialogService = dialogService;
            _userMessageService = userMessageService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;

            ChangeDefaultLocationCommand = new ActionCommand(ChangeDefaultLocation);
            EditLocationCommand = new ActionCommand(EditLocation);
            _deleteLocationCommand = new AwaitableActionCommand(DeleteLocation);
            _deleteLocationWithoutConfirmationCommand = new ActionCommand(DeleteLocationWithoutConfirmation);
        }

        public string Name => _location.Name;

        /// <summary>
        /// The static Equals accepts a null default location without throwing.
        /// </summary>
        public bool IsDefault => Equals(_app.DefaultLocation, _location);

        public bool IsEditable => _location.IsEditable;

        public ICommand ChangeDefaultLocationCommand { get; }

        public ICommand EditLocationCommand { get; }
        public ICommand DeleteLocationCommand => _deleteLocationCommand;
        public ICommand DeleteLocationWithoutConfirmationCommand => _deleteLocationWithoutConfirmationCommand;

        /// <summary>
        /// Logs the toggle event before the cache switches the app's default to this location by
        /// name.
        /// </summary>
        private void ChangeDefaultLocation()
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(
                FeatureCategories.Apps, "Toggle Configuration", "Application", Name));
            _appsCache.ChangeDefaultLocationName(_app.AppKey, Name);
        }

        /// <summary>
        /// Opens the edit dialog built for this app and location. The dialog's result is not used
        /// here, because the edit dialog's own Apply command does the saving.
        /// </summary>
        private void EditLocation()
        {
            var viewModel = _locationDialogViewModelFactory.CreateEdit(_app, _location);
            _dialogService.ShowDialog(viewModel);
        }

        /// <summary>
        /// Waits for the confirmation popup, which shows the location and app names. Only the
        /// primary button leads to logging the removal and deleting, and any other result leaves
        /// the location in place.
        /// </summary>
        private async Task DeleteLocation()
        {
            var result = await _userMessageService.Show(UserMessageType.ConfirmationOnDeleteLocation, _location.Name, _app.DisplayName);
            if (result == PopupResult.PrimaryButton)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(
                    FeatureCategories.Apps, "Remove Configuration", "Application", Name));

                _appsCache.DeleteCustomLocation(_app.AppKey, _location);
            }
        }

        /// <summary>
        /// Deletes at once, with no prompt and no analytics event.
        /// </summary>
        private void DeleteLocationWithoutConfirmation()
        {
            _appsCache.DeleteCustomLocation(_app.AppKey, _location);
        }
    }
}
