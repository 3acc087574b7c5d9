/*
 * Holds the editable fields of a location dialog (name, URL, switch-to flag) and its cancel and
 * apply commands.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.CustomLocation
{
    internal interface ILocationDialogViewModel : IDialogViewModel
    {
        string LocationName { get; set; }
        string LocationUrl { get; set; }
        bool SwitchToThisLocation { get; set; }
        /// <summary>
        /// Read-only, so the view model decides whether the switch option can be used.
        /// </summary>
        bool SwitchToThisLocationEnabled { get; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }
    }
}
