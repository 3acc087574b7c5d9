/*
 * Help step showing a support email address, with commands to close, open support contacts or open
 * mail.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen {
  public interface IContactSupportStep:
    INortenoHelpStep {
    string SupportEmailAddress { get; }
    ICommand CloseCommand { get; }
    ICommand OpenSupportContactsCommand { get; }
    ICommand OpenMailCommand { get; }
  }
}
