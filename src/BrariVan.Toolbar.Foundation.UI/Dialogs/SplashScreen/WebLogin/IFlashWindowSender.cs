/*
 * Raises FlashWindow to ask for the window to be flashed.
 */
using System;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin {
  internal interface IFlashWindowSender {
    event Action FlashWindow;
  }
}
