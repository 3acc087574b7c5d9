/*
 * Holds the token typed on the SecurID next-token screen and passes it to the sign-in step through
 * a task. GetNextToken returns the current task, Continue completes it with a copy of the token,
 * and Close cancels it. After each attempt the caller must call GetNextTokenAttemptHandled, which
 * puts in a fresh task and clears the field, so the next GetNextToken waits for new input instead
 * of returning the finished task.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Services;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken
{
    /// <summary>
    /// SecurID next-token screen: Continue hands the entered token to the waiting sign-in step,
    /// Cancel (or closing the screen) cancels it, which the authenticator takes as the user going
    /// back to the login form.
    /// </summary>
    [ManualRegistration]
    internal class NextTokenViewModel : ViewModelBase, INextTokenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<NextTokenViewModel>();

        private readonly ISecureIdHelpService _secureIdHelpService;
        /// <summary>
        /// Replaced rather than reset for each attempt. Only the first TrySetResult or
        /// TrySetCanceled on a given source takes effect, so a Close after Continue changes
        /// nothing.
        /// </summary>
        private TaskCompletionSource<SecureString> _nextToken = new TaskCompletionSource<SecureString>();
        private SecureString _nextTokenValue;

        public NextTokenViewModel(ISecureIdHelpService secureIdHelpService, LoginMode loginMode, ILaunchable app)
        {
            _secureIdHelpService = secureIdHelpService;
            LoginMode = loginMode;
            App = app;
            // Continue is enabled only for a non-null, non-empty token. The NextToken setter
            // raises CanExecuteChanged again, so the button follows the typing.
            ContinueCommand = new ActionCommand(Continue, () => NextToken != null && NextToken.Length > 0);
            CancelCommand = new ActionCommand(Close);
            HelpWithSecurIdCommand = new AwaitableActionCommand(ShowHelp);
        }

        public LoginMode LoginMode { get; }

        /// <summary>
        /// The app a secondary sign-in is for (null for the toolbar's own sign-in).
        /// </summary>
        public ILaunchable App { get; }

        public SecureString NextToken
        {
            get => _nextTokenValue;
            set
            {
                _nextTokenValue = value;
                OnPropertyChanged();
                ((ActionCommand)ContinueCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand CancelCommand { get; }

        public ICommand ContinueCommand { get; }

        public ICommand HelpWithSecurIdCommand { get; }

        public Task<SecureString> GetNextToken() => _nextToken.Task;

        public void GetNextTokenAttemptHandled()
        {
            _nextToken = new TaskCompletionSource<SecureString>();
            NextToken = null;
        }

        public void Close()
        {
            _nextToken.TrySetCanceled();
        }

        private void Continue()
        {
            // Checked again here because a command's Execute can be invoked without its
            // can-execute test.
            if (NextToken == null || NextToken.Length == 0)
                return;
            // Hands over a copy, so the sign-in step gets an instance separate from the one bound
            // to the screen, which GetNextTokenAttemptHandled later sets to null.
            _nextToken.TrySetResult(NextToken.Copy());
        }

        private async Task ShowHelp()
        {
            // A failing infographic is logged as a warning and swallowed, so the help button never
            // faults the screen.
            try
            {
                await _secureIdHelpService.ShowInfographic();
            }
            catch (Exception e)
            {
                Log.Warn("Failed to show the SecurID help", e);
            }
        }
    }
}
