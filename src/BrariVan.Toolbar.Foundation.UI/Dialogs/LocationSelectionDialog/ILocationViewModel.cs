/*
 * One selectable AppLocation in the location list, with a settable selection flag.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LocationSelectionDialog
{
    public interface ILocationViewModel
    {
        AppLocation Location { get; }

        bool IsSelected { get; set; }
    }
}
