/*
 * Shows the session-expired dialog asynchronously with a cancellation token, returning its result,
 * and gets the active dialog's view model.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    public interface ISessionExpiredDialogFactory
    {
        Task<SessionExpiryDialogResult> ShowSessionExpiredDialog(CancellationToken cancellationToken);
        ISessionExpiryViewModel GetActiveDialog();
    }
}
