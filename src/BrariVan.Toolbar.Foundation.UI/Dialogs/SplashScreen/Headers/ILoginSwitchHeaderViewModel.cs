/*
 * Header shown on login screens: two lines of text, raw app icon bytes and a command for other
 * login types.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers{
  public interface ILoginSwitchHeaderViewModel{
    string MainText { get; }
    string SecondaryText { get; }
    byte[] AppIconData { get; }

    ICommand OtherLoginTypesCommand { get; }
  }
}
