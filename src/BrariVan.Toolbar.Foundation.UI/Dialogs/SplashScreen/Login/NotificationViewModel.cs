/*
 * Holds one login-screen notification: its text, type, cause, up to two async commands and
 * optional supplementary text. All values are set once in the constructor, and only
 * HasSupplementaryMessage can be changed afterwards.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    /// <summary>
    ///     Wrapper class around messages shown to user on login screen, it encapsulates notification type,message and
    ///     corresponding actions
    /// </summary>
    internal class NotificationViewModel : INotificationViewModel
    {
        public NotificationViewModel(string message,
                                     NotificationType notificationType,
                                     NotificationCause notificationCause,
                                     Common.Commands.IAsyncCommand handler = null,
                                     Common.Commands.IAsyncCommand handler2 = null,
                                     string supplementaryMessage = null)
        {
            Message = message;
            NotificationType = notificationType;
            NotificationCause = notificationCause;
            Handler = handler;
            Handler2 = handler2;
            this.SupplementaryMessage = supplementaryMessage;

            // Set only for a non-null supplementary message; because the property has a public
            // setter, it can later differ from whether SupplementaryMessage is set.
            if (supplementaryMessage != null)
            {
                this.HasSupplementaryMessage = true;
            }
        }

        public string Message { get; }
        public string SupplementaryMessage { get; }
        public NotificationType NotificationType { get; }
        public NotificationCause NotificationCause { get; }

        public Common.Commands.IAsyncCommand Handler { get; }

        public Common.Commands.IAsyncCommand Handler2 { get; }

        public bool HasSupplementaryMessage { get; set; }
    }
}
