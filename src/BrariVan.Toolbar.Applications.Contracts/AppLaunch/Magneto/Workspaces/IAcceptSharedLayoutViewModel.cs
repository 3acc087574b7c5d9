/*
 * View model for the accept dialog: one command per AcceptSharedLayoutDialogAction value, a
 * DialogResult of that type, details text and a loading flag.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IAcceptSharedLayoutViewModel
    {
        ICommand AcceptAndOpen { get; }

        ICommand Accept { get; }

        ICommand CloseWindow { get; }

        AcceptSharedLayoutDialogAction DialogResult { get; }

        string SharingDetailsText { get; set; }
        
        bool IsLoading { get; set; }
    }
}
