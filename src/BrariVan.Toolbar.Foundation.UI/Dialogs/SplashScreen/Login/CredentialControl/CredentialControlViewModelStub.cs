/*
 * Implements the credential view model interface with fixed values and no behaviour. The labels
 * are constant strings, and the other properties are plain auto-properties that raise no change
 * events. Nothing ever counts as filled in, and every field reports the same error.
 */
using System.ComponentModel;
using System.Net;
using System.Security;
using BrariVan.Scaffolding;
using BrariVan.Toolbar.Foundation.UI.Common;

#pragma warning disable 67

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

internal class CredentialControlViewModelStub : NotifyPropertyChanged, ICredentialControlViewModel
{
    public SecureString Password { get; set; }
    public string UserName { get; set; }
    public string PasswordLabel => "PasswordLabel";
    public string PasswordWatermark => "PasswordWatermark";
    public bool KeepLastUserName => false;
    public bool Enabled { get; set; }
    public bool IsPasswordFocused { get; set; }
    public INotificationViewModel Notification { get; set; }
    public void ClearPassword()
    {
    }

    public bool CreditsFilled()
    {
        return false;
    }

    public NetworkCredential GetCredential()
    {
        return new NetworkCredential();
    }

    string IDataErrorInfo.this[string columnName]
    {
        get { return "some error"; }
    }

    string IDataErrorInfo.Error
    {
        // Routes through the indexer with an empty name, so Error is also "some error".
        get { return ((IDataErrorInfo)this)[""]; }
    }
}
