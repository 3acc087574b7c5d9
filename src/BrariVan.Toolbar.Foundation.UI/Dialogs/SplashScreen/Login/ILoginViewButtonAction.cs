/*
 * One extra login button: its icon, text, command and automation id.
 */
using System.Windows.Media;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login {
  public interface ILoginViewButtonAction {
    ImageSource Icon { get; }
    string Text { get; }
    ICommand ActionCommand { get; }
    string AutomationId { get; }
  }
}
