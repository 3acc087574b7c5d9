/*
 * Fixed-data version of the password login form view model. It shows a sample warning whose text
 * holds two hyperlinks with empty Command attributes. It lists the five primary-mode buttons in
 * the order the real view model uses, and a credential field with the password label and
 * watermark.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm
{
    internal class PasswordLoginFormViewModelStub : BaseLoginFormViewModelStub, IPasswordLoginFormViewModel
    {
        public PasswordLoginFormViewModelStub()
        {
            Notification = new NotificationViewModel(
                "WebSSO UAT Account issue",
                NotificationType.Warning,
                NotificationCause.Global,
                null,
                null,
                "Your account is not synchronized with the WebSSO UAT environment. Please follow the <Hyperlink Command=\"\">instruction</Hyperlink> and raise WebSSO ticket or contact: <Hyperlink Command=\"\">access.team@mail.example</Hyperlink>"
                );
            LoginActions = new ILoginViewButtonAction[]
            {
                CreateButtonAction("ResetPasswordIcon", "Reset Password"),
                CreateButtonAction("RegisterSecurityDeviceIcon", "Register Security Device"),
                CreateButtonAction("InfoIcon", "Info & Support"),
                CreateButtonAction("CogOutlineRegularIcon", "Connectivity Settings"),
                CreateButtonAction("ShieldIcon", "Security Awareness")
            };
            // Same label and watermark as GetPasswordLabel and GetPasswordWatermark in the real
            // password form.
            CredentialViewModel = new CredentialControlViewModel("Password", "Enter your Password", "Username:", false, "");
        }
    }
}
