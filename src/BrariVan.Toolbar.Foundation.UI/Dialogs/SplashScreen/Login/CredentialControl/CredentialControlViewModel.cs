/*
 * Holds the user name and password typed into the credential view and turns a notification into
 * per-field validation errors. The user name is trimmed and lowercased on every set, and
 * GetCredential packs it with the SecureString password into a NetworkCredential. Changing
 * Notification raises change events so bound controls re-read the IDataErrorInfo indexer. The
 * indexer returns the notification's message only for the field named by its cause. ClearPassword
 * sets Password to null, and the view empties its password box on that change.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Net;
using System.Security;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

[ManualRegistration]
internal class CredentialControlViewModel : ViewModelBase, ICredentialControlViewModel
{
    /// <summary>
    /// The indexer compares columnName against these two values to tell which field a binding is
    /// validating.
    /// </summary>
    private static readonly string PasswordProperty = PropertySupport.GetParameterName<CredentialControlViewModel, SecureString>(x => x.Password);
    private static readonly string UserNameProperty = PropertySupport.GetParameterName<CredentialControlViewModel, string>(x => x.UserName);
    private SecureString _password;
    private string _userName;
    private INotificationViewModel _notification;
    private bool _enabled;
    private bool _isPasswordFocused;

    public CredentialControlViewModel(string passwordLabel, string passwordWatermark, string loginLabel, bool keepLastUserName, string userName)
    {
        PasswordLabel = passwordLabel;
        PasswordWatermark = loginLabel;
        KeepLastUserName = keepLastUserName;
        PasswordWatermark = passwordWatermark;
        UserName = userName;
    }

    public INotificationViewModel Notification
    {
        get { return _notification; }
        set
        {
            if (Equals(value, _notification))
            {
                return;
            }
            _notification = value;
            // The indexer's result depends on Notification, so the indexer and both validated
            // fields are announced too; otherwise the error text beside the fields would not
            // refresh.
            OnPropertyChanged("Item");
            OnPropertyChanged("UserName");
            OnPropertyChanged("Password");
            OnPropertyChanged("Notification");
        }
    }

    public SecureString Password
    {
        get { return _password; }
        set
        {
            if (Equals(value, _password))
            {
                return;
            }
            _password = value;
            OnPropertyChanged("Password");
        }
    }

    public string UserName
    {
        get { return _userName; }
        set
        {
            // There is no equality check here, so every set normalizes the value and raises
            // UserName, even when the stored value is unchanged.
            _userName = NormalizeName(value);
            OnPropertyChanged("UserName");
        }
    }

    public string PasswordLabel { get; }
    public string PasswordWatermark { get; }
    public bool KeepLastUserName { get; }

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            if (value == _enabled)
            {
                return;
            }
            _enabled = value;
            OnPropertyChanged("Enabled");
        }
    }

    public bool IsPasswordFocused
    {
        get
        {
            return _isPasswordFocused;
        }
        set
        {
            if (value == _isPasswordFocused)
            {
                return;
            }
            _isPasswordFocused = value;
            OnPropertyChanged("IsPasswordFocused");
        }
    }

    string IDataErrorInfo.this[string columnName]
    {
        get
        {
            // A field gets the message only when the notification's cause names it. For example, a
            // UserName cause with message "Unknown user" shows under the name field, while the
            // password field gets an empty string. A null Notification or Message also yields an
            // empty string.
            if (columnName == PasswordProperty)
            {
                if (Notification?.NotificationCause == NotificationCause.Password)
                {
                    return Notification?.Message ?? string.Empty;
                }
            }
            if (columnName == UserNameProperty)
            {
                if (Notification?.NotificationCause == NotificationCause.UserName)
                {
                    return Notification?.Message ?? string.Empty;
                }
            }
            
            return string.Empty;
        }
    }

    string IDataErrorInfo.Error
    {
        get { return "Credentials issues"; }
    }

    public void ClearPassword()
    {
        // The view clears its password box when Password becomes null. If Password is already
        // null, the setter returns early and no event fires.
        Password = null;
    }

    public NetworkCredential GetCredential()
    {
        return new NetworkCredential(UserName, Password);
    }

    /// <summary>
    /// All three must hold: a non-empty name, a non-empty password, and an "@" in the name. For
    /// example, "jdoe@corp" with a 4-character password gives true, while "jdoe" gives false
    /// whatever the password.
    /// </summary>
    public bool CreditsFilled()
    {
        return !string.IsNullOrEmpty(UserName) &&
               Password != null && Password.Length > 0 &&
               UserName.Contains("@");
    }

    /// <summary>
    /// Null or whitespace-only input becomes "", and anything else is trimmed and lowercased, so "
    /// JDoe@Corp " becomes "jdoe@corp". The constructor sets UserName through this too, so it is
    /// never null afterwards.
    /// </summary>
    private static string NormalizeName(string userName)
    {
        return string.IsNullOrWhiteSpace(userName) ? "" : userName.Trim().ToLowerInvariant();
    }
}
