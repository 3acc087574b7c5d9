using System;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login {
  /// <summary>
  /// Holds the close action for a screen, so the help steps can close the screen without holding
  /// the screen itself.
  /// </summary>
  public interface ICloseRequestHandlerHolder {
    Action Close { get; }
  }
}
