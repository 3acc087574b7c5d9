/*
 * Shows a location-selection dialog for an app and returns the response left in the dialog's view
 * model once it closes. AskUserToSelectLocation builds the view model through the injected
 * factory. It pauses the splash-screen progress tracker while the dialog is open and resumes it
 * when the dialog task completes or throws, because the pause handle is disposed by the using
 * block. The tracker's action brings the dialog window to the front and centers it on the active
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LocationSelectionDialog;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    [ManualRegistration]
    public class LocationSelectionService : ILocationSelectionService
    {
        private readonly IDialogService _dialogService;
        private readonly ILocationSelectionDialogViewModelFactory _viewModelFactory;

        /// <summary>
        /// Both dependencies are required; a null for either throws ArgumentNullException before
        /// any field is assigned.
        /// </summary>
        public LocationSelectionService(IDialogService dialogService, ILocationSelectionDialogViewModelFactory viewModelFactory)
        {
            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }

            _dialogService = dialogService;
            _viewModelFactory = viewModelFactory;
        }

        public async Task<LocationSelectionResponse> AskUserToSelectLocation(
            string appName, IEnumerable<AppLocation> locationOptions, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            // Only locationOptions is checked; appName and progressTracker are not validated here.
            if (locationOptions == null)
            {
                throw new ArgumentNullException("locationOptions");
            }

            var viewModel = _viewModelFactory.Create(appName, locationOptions);
            using (progressTracker.PauseForUserInput(
                "Please select application configuration to continue",
                "Show Configurations",
                () => viewModel.WindowContext.BringToFrontAndCenterOnActiveScreen()))
            {
                await _dialogService.Show(viewModel, progressTracker.WindowContext, WindowStartupLocation.CenterScreen, cancellationToken);
            }

            // Read only after Show completes, so it holds whatever state the dialog left in the
            // view model.
            return viewModel.Response;
        }
    }
}
