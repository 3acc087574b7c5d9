/*
 * Holds the state of a dialog that asks the user to accept an application's terms document. It
 * exposes the document, accept, reject and save-to-disk commands, an acceptance flag, and the
 * application name and instance id.
 */
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog
{
    /// <summary>
    /// This is confirmation for Terms of Use for applications
    /// </summary>
    public interface ITermConfirmationDialogViewModel : IDialogViewModel
    {
        ITermDoc TermDoc { get; }
        ICommand AcceptCommand { get; }
        ICommand RejectCommand { get; }
        ICommand SaveToDiskCommand { get; }
        bool IsAccepted { get; }
        string ApplicationName { get; }
        string AppInstanceId { get; }
    }
}
