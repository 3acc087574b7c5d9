/*
 * Username and password entry contract for login forms, with validation through IDataErrorInfo and
 * an optional notification.
 */
using JetBrains.Annotations;
using System.ComponentModel;
using System.Net;
using System.Security;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl
{
    public interface ICredentialControlViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The password stays in a SecureString; GetCredential returns the entry as a
        /// NetworkCredential.
        /// </summary>
        SecureString Password { get; set; }

        string UserName { get; set; }

        string PasswordLabel { get; }

        string PasswordWatermark { get; }

        bool KeepLastUserName { get; }

        bool Enabled { get; set; }

        bool IsPasswordFocused { get; set; }

        [CanBeNull]
        INotificationViewModel Notification { get; set; }

        void ClearPassword();

        bool CreditsFilled();

        NetworkCredential GetCredential();
    }
}
