/*
 * Session-expiry dialog outcomes: close the toolbar, or restart the session.
 */
namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    public enum SessionExpiryDialogResult
    {
        CloseToolbar,
        RestartSession,
    }
}
