/*
 * Severity of a login notification, from plain message to error.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public enum NotificationType
    {
        Message,
        Warning,
        Error
    }
}
