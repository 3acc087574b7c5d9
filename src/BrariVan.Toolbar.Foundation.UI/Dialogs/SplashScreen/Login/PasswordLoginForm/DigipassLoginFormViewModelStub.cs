/*
 * Supplies a fixed view model for the Digipass password login form: four button actions and a
 * credential control labelled for a security code, with an empty user name and no remembered last
 * user. It fills the base stub's LoginActions and CredentialViewModel and wires no commands.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm
{
    internal class DigipassLoginFormViewModelStub : BaseLoginFormViewModelStub, IPasswordLoginFormViewModel
    {
        public DigipassLoginFormViewModelStub()
        {
            LoginActions = new []
            {
                CreateButtonAction("RegisterSecurityDeviceIcon", "Register Security Device"), 
                CreateButtonAction("InfoIcon", "Info & Support"), 
                CreateButtonAction("CogOutlineRegularIcon", "Connectivity Settings"),
                CreateButtonAction("ShieldIcon", "Security Awareness"),
            };
            CredentialViewModel = new CredentialControlViewModel(passwordLabel: "Security Code", passwordWatermark: "Enter Security Code", loginLabel:"Username:", keepLastUserName: false, userName:"");
        }
    }
}
