/*
 * Lists the possible outcomes of the terms confirmation dialog: accepted, canceled or exited.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog
{
    public enum TermsConfirmationDialogResult
    {
        Accepted,
        Canceled,
        Exited
    }
}
