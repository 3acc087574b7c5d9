/*
 * Supplies a fixed SecurID form view model with commands that do nothing and Decommissioned held
 * at false. It fills the shared stub base with the same five buttons and passcode texts that the
 * real form shows in primary mode.
 */
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.SecurIdLoginForm
{
    internal class SecureIdLoginFormViewModelStub : BaseLoginFormViewModelStub, ISecureIdLoginFormViewModel
    {
        public SecureIdLoginFormViewModelStub()
        {
            OpenActivationInstructionCommand  = new ActionCommand(() => { });
            LoginWithMsaCommand  = new ActionCommand(() => { });
            HelpWithSecurIdCommand = new ActionCommand(() => { });
            Decommissioned = false;
            // No notification is set, so the form starts without an error message.
            Notification = null;
            // Includes the Connectivity Settings button unconditionally, which matches the real
            // form only in primary login mode.
            LoginActions = new []
            {
                CreateButtonAction("ResetPasswordIcon", "Reset PIN"),
                CreateButtonAction("RegisterSecurityDeviceIcon", "Register Security Device"), 
                CreateButtonAction("InfoIcon", "Info & Support"), 
                CreateButtonAction("CogOutlineRegularIcon", "Connectivity Settings"),
                CreateButtonAction("ShieldIcon", "Security Awareness"),
            };
            CredentialViewModel = new CredentialControlViewModel(passwordLabel: "Passcode", passwordWatermark: "Enter your Passcode", loginLabel:"Username:", keepLastUserName: false, userName:"");
        }
        
        public ICommand OpenActivationInstructionCommand { get; }
        public ICommand LoginWithMsaCommand { get; }
        public bool Decommissioned { get; }
        public ICommand HelpWithSecurIdCommand { get; }
    }
}
