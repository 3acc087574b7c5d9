/*
 * SecurId variant of the login form, with activation, MSA login and help commands and a
 * Decommissioned flag.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.SecurIdLoginForm {
  internal interface ISecureIdLoginFormViewModel : ILoginFormViewModel {
    ICommand OpenActivationInstructionCommand { get; }
    
    ICommand LoginWithMsaCommand { get; }

    bool Decommissioned { get; }

    ICommand HelpWithSecurIdCommand { get; }
  }
}
