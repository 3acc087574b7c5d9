/*
 * Fixed-data version of the OTP login form view model, with commands that do nothing. It shows
 * what the real form shows in primary mode: OTP selected, no notification, the three buttons in
 * the same order, and an OTP credential field. The help panel starts hidden.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoLoginForm
{
    internal class NortenoLoginFormViewModelStub : BaseLoginFormViewModelStub, INortenoLoginFormViewModel
    {
        public NortenoLoginFormViewModelStub()
        {
            IsNortenoOtp = true;
            Notification = null;

            QrCodeLoginCommand = new ActionCommand(()=>{});
            Notification = null;
            LoginActions = new ILoginViewButtonAction[]{
                CreateButtonAction("InfoIcon", "Info & Support"),
                CreateButtonAction("CogOutlineRegularIcon", "Connectivity Settings"),
                CreateButtonAction("ShieldIcon", "Security Awareness")
            };
            // Uses the same label and watermark text as GetPasswordLabel and GetPasswordWatermark
            // in the real OTP form.
            CredentialViewModel = new CredentialControlViewModel("OTP", "Enter your One Time Password","Username:", false, "");
            
            
            NortenoHelpVisible = false;
            ShowNortenoHelpCommand = new ActionCommand(()=>{});
        }

        public bool IsNortenoOtp { get; set; }
        public ICommand QrCodeLoginCommand { get; }
        public bool NortenoHelpVisible { get; }
        public ICommand ShowNortenoHelpCommand { get; }
        public INortenoHelpViewModel NortenoHelpContent { get; }
    }
}
