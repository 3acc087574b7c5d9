/*
 * Dialog contract for picking an AppLocation before a launch. The outcome is exposed as a
 * LocationSelectionResponse.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LocationSelectionDialog
{
    public interface ILocationSelectionDialogViewModel : IDialogViewModel

    {
        LocationSelectionResponse Response { get; }

        IEnumerable<ILocationViewModel> Locations { get; }

        string UseSelectedConfigurationAlwaysText { get; }

        /// <summary>
        /// Settable flag whose label text comes from UseSelectedConfigurationAlwaysText.
        /// </summary>
        bool UseSelectedConfigurationAlways { get; set; }

        ICommand CancelCommand { get; }

        ICommand LaunchCommand { get; }
    }
}
