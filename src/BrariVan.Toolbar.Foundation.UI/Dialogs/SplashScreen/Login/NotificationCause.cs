/*
 * Which part of the login form a notification refers to.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public enum NotificationCause
    {
        UserName,
        Password,
        Global
    }
}
