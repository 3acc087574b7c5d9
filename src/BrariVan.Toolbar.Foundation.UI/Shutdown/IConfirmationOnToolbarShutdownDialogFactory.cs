using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Shutdown
{
    /// <summary>
    /// Decides whether the close button really closes the toolbar.
    /// </summary>
    public interface IConfirmationOnToolbarShutdownDialogFactory
    {
        /// <summary>
        /// Asks the user to confirm closing of the toolbar or, if user left 'Don't show this again' checked,
        /// makes the click of the close button just minimize the toolbar.
        /// </summary>
        /// <returns>True if users require closing of the toolbar, false otherwise.</returns>
        Task<bool> ShowCloseConfirmationDialog();
    }
}
