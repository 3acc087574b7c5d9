/*
 * Dialog view model holding the settable list of ILaunchable apps to restart.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.RestartApps
{
    public interface IRestartAppsViewModel : IDialogViewModel
    {
        ILaunchable[] Apps { get; set; }
    }
}
