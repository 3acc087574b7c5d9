/*
 * Builds location-selection dialog view models by passing the app name and the candidate locations
 * straight to the view model constructor.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LocationSelectionDialog;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    internal class LocationSelectionDialogViewModelFactory : ILocationSelectionDialogViewModelFactory
    {
        public ILocationSelectionDialogViewModel Create(string appName, IEnumerable<AppLocation> locationOptions)
        {
            return new LocationSelectionDialogViewModel(appName, locationOptions);
        }
    }
}
