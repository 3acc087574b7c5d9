/*
 * Contract for the session-expired dialog's view model: lists affected apps under a titled
 * message, flags a re-login notice, offers close and restart commands, and raises property
 * changes.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System.ComponentModel;
using System.Windows.Input;

namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    public interface ISessionExpiryViewModel : IDialogViewModel, IWindowContextViewModel, ICloseDialog, INotifyPropertyChanged
    {
        ILaunchable[] Apps { get; }
        string AppsMessage { get; }
        string AppsMessageTitle { get; }
        bool ShowReloginNotification { get; }
        ICommand CloseCommand { get; }
        ICommand RestartCommand { get; }
    }
}
