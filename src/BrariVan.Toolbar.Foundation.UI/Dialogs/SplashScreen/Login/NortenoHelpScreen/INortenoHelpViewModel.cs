/*
 * Help screen contract exposing only the step currently shown.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen{
  public interface INortenoHelpViewModel{
    INortenoHelpStep CurrentStep { get; }
  }
}
