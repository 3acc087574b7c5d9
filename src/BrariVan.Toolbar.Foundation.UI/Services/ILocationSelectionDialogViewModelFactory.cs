/*
 * Builds the dialog state that offers the given locations as choices for the named app.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LocationSelectionDialog;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    public interface ILocationSelectionDialogViewModelFactory
    {
        ILocationSelectionDialogViewModel Create(string appName, IEnumerable<AppLocation> locationOptions);
    }
}
