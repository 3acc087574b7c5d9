/*
 * Login error screen in the splash screen. ShowError takes the title, message, support details and
 * buttons that the matching properties expose. Its task completes with a LoginErrorButtons value.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError {
  public interface ILoginErrorViewModel: ISplashScreenContent {
    
    /// <summary>
    /// Combine several buttons as flags, e.g. TryAgain | Cancel = 3.
    /// </summary>
    Task<LoginErrorButtons> ShowError(string errorTitle, string errorMessage, string detailsForSupport, LoginErrorButtons loginErrorButtons );

    bool IsOpen { get; }

    ICommand ContactsCommand { get; }
    ICommand OpenLogsCommand { get; }
    ICommand ButtonClickCommand { get; }
    ICommand CopyInfoForSupportCommand { get; }

    string ErrorTitle { get; }
    string ErrorMessage { get; }
    string DetailsForSupport { get; }
    LoginErrorButtons Buttons { get; }
  }
}
