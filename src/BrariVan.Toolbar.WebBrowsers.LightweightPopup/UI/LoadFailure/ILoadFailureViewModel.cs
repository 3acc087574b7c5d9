/*
 * Bindable state for the load-failure screen: the reason, the app name, the time since the last
 * update, a progress flag and text, and commands to reload, copy error details and contact
 * support.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.LoadFailure
{
    public interface ILoadFailureViewModel
    {
        string Reason { get; }
        string AppName { get; }
        string LastTimeUpdatedString { get; }
        bool IsLocalItIssue { get; }
        bool ShowCounter { get; }
        bool InProgress { get; set; }
        string ProgressText { get; }
        ICommand ReloadAppCommand { get; }
        ICommand CopyFailedUrlCommand { get; }
        ICommand ReloadPageCommand { get; }
        ICommand OpenSupportContactsCommand { get; }
    }
}
