/*
 * Dialog state for renaming a secondary login: an editable name with cancel and apply commands.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.SecondaryLogin
{
    public interface IEditLoginItemDialogViewModel : IDialogViewModel
    {
        string Name { get; set; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }
    }
}
