/*
 * Handles login failures with respect to limited mode. It shows an error, returning a string, and
 * decides whether limited mode applies, optionally for a given error type.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin {
  internal interface ILimitedLoginWorkflow {
    Task<string> ShowError(LoginException exception);
    bool IsLimitedModeApplicable(LoginErrorType? loginErrorType = null);
  }
}
