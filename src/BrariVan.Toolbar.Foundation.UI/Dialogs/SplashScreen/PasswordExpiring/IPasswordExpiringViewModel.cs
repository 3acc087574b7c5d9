/*
 * Password expiry notice in the splash screen. It offers continue, change password and close
 * commands and a ValidationTask callers can await.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring
{
    public interface IPasswordExpiringViewModel : ISplashScreenContent
    {
        Task ValidationTask { get; }

        bool IsVisible { get; set; }

        ICommand CloseCommand { get; }

        ICommand ContinueCommand { get; }

        ICommand ChangePasswordCommand { get; }
    }
}
