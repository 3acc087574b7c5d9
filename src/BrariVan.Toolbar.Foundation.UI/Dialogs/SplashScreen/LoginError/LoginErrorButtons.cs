/*
 * Flag set of buttons on the login error screen, e.g. TryAgain | Support = 9.
 */
using System;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError {
  [Flags]
  public enum LoginErrorButtons {
    TryAgain = 1,
    Cancel = 2,
    RunInLimitedMode = 4,
    Support = 8,
    GoToLogin = 16
  }
}
