/*
 * Message shown on login forms, with a supplementary line, its severity and the field it concerns.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    public interface INotificationViewModel
    {
        string Message { get; }

        string SupplementaryMessage { get; }

        NotificationType NotificationType { get; }
        NotificationCause NotificationCause { get; }
    }
}
