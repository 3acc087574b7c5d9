/*
 * One help flow step, with a back command and a Navigated event that carries another step.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen{
  public interface INortenoHelpStep{
    ICommand GoBackCommand { get; }
    event Action<INortenoHelpStep> Navigated;
  }
}
