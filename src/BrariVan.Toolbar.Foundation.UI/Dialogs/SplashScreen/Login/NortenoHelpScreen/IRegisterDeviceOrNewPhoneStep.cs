/*
 * Help step offering two commands: register a security device or report a new phone.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen {
  public interface IRegisterDeviceOrNewPhoneStep:
    INortenoHelpStep {
    ICommand RegisterSecurityDeviceCommand { get; }
    ICommand HaveANewPhoneCommand { get; }
  }
}
