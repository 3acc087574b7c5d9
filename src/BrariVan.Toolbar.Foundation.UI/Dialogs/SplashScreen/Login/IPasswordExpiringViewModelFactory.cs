/*
 * Creates the password-expiring view model from the settings and the number of days remaining
 * before the password expires, or returns the current one.
 */
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login {
  public interface IPasswordExpiringViewModelFactory {    
    IPasswordExpiringViewModel Create(AuthSettings authSettings, LoginSettings loginSettings, int passwordRemainingDays);

    IPasswordExpiringViewModel GetCurrent();
  }
}
