/*
 * Single-method contract for confirming a session restart; ISessionExpiryState extends it.
 */
namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public interface ISessionRestartConfirmationService
    {
        void ConfirmSessionRestart();
    }
}
