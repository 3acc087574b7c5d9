using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog;

namespace BrariVan.Toolbar.Foundation.UI.Services.TermConfirmation
{
    /// <summary>
    /// Creates the terms confirmation dialog.
    /// </summary>
    public interface ITermConfirmationDialogViewModelFactory
    {
        /// <summary>
        /// Create the dialog instance to confirm the Terms of Use from applications
        /// </summary>
        /// <param name="termDoc"></param>
        /// <param name="applicationName"></param>
        /// <param name="appInstanceId"></param>
        /// <returns></returns>
        ITermConfirmationDialogViewModel Create(ITermDoc termDoc, string applicationName, string? appInstanceId = null);
    }
}
