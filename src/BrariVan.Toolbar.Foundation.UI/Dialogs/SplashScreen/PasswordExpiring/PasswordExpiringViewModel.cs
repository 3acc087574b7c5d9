/*
 * Backs the password-expiry warning: it turns the remaining days into a message and exposes
 * ValidationTask, which the sign-in awaits. Continue and Close both run Close, which hides the
 * warning and completes the task with true. Change password only opens the page in the default
 * browser and leaves the task pending, so the warning stays until it is dismissed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring
{
    /// <summary>
    /// Warns after a successful sign-in that the password expires in a few days. Change password
    /// opens the environment's change-password page in the default browser; Continue or closing the
    /// warning lets the sign-in go on (the warning never stops it).
    /// </summary>
    [ManualRegistration]
    internal class PasswordExpiringViewModel : ViewModelBase, IPasswordExpiringViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<PasswordExpiringViewModel>();

        private readonly IToolbarContext _toolbarContext;
        private readonly Func<IDefaultBrowserService> _defaultBrowserServiceFactory;
        /// <summary>
        /// Only Close ever completes this, always with true. TrySetResult makes repeated closes
        /// harmless.
        /// </summary>
        private readonly TaskCompletionSource<bool> _validation = new TaskCompletionSource<bool>();
        private bool _isVisible = true;

        public PasswordExpiringViewModel(IToolbarContext toolbarContext, Func<IDefaultBrowserService> defaultBrowserServiceFactory,
            LoginMode loginMode, ILaunchable app, int passwordRemainingDays)
        {
            _toolbarContext = toolbarContext;
            _defaultBrowserServiceFactory = defaultBrowserServiceFactory;
            LoginMode = loginMode;
            App = app;
            PasswordRemainingDays = passwordRemainingDays;
            ContinueCommand = new ActionCommand(Close);
            CloseCommand = new ActionCommand(Close);
            ChangePasswordCommand = new AwaitableActionCommand(ChangePassword);
        }

        public LoginMode LoginMode { get; }

        public ILaunchable App { get; }

        public int PasswordRemainingDays { get; }

        /// <summary>
        /// Zero or negative days read as expiring today. Otherwise the count picks the word: 1
        /// gives "Your password expires in 1 day." and 3 gives "Your password expires in 3 days."
        /// </summary>
        public string Message => PasswordRemainingDays <= 0
            ? "Your password expires today."
            : $"Your password expires in {PasswordRemainingDays} {StringHelper.Pluralize(PasswordRemainingDays, "day", "days")}.";

        public Task ValidationTask => _validation.Task;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public ICommand CloseCommand { get; }

        public ICommand ContinueCommand { get; }

        public ICommand ChangePasswordCommand { get; }

        public void Close()
        {
            // Hides the warning before completing the task, so it is already hidden when the
            // awaiting sign-in resumes.
            IsVisible = false;
            _validation.TrySetResult(true);
        }

        private async Task ChangePassword()
        {
            // The browser service is resolved again on each click. A failure to open the page is
            // logged as an error with the address and is not shown to the user.
            var url = _toolbarContext.Location.Environment.ChangePasswordUri;
            try
            {
                await _defaultBrowserServiceFactory().OpenUrlAsync(url.ToString());
            }
            catch (Exception e)
            {
                Log.Error($"Failed to open the change password page {url}", e);
            }
        }
    }
}
