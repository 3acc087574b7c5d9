/*
 * Runs an interactive login by showing a LoginWindow on the WPF dispatcher and awaiting the
 * window's Completion task, then returning the session it carries. Cancelling the caller's token
 * calls the window's Cancel, which ends that task as cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.UI.Windows;
using BrariVan.Toolbar.Login.UI.ViewModels;

namespace BrariVan.Toolbar.Login.UI
{
    public class LoginService : ILoginService
    {
        private readonly MainViewModel _mainViewModel;
        private LoginWindow _loginWindow;

        public LoginService(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        public async Task<ISession> Login(AuthenticationContext authenticationContext = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.Register(Cancel);

            // Dispatcher.Invoke blocks until the window is built and shown, so _loginWindow is set
            // before Completion is read below.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _loginWindow = new LoginWindow(_mainViewModel, authenticationContext);
                _loginWindow.Show();
            });

            var authenticationContextResult = await _loginWindow.Completion;

            return authenticationContextResult.Session;
        }

        private void Cancel()
        {
            _loginWindow.Cancel();
        }
    }
}
