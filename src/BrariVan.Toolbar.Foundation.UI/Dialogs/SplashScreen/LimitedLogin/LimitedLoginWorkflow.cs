/*
 * Turns a login failure into an error dialog on the splash screen and reports whether the user
 * chose to continue in Limited mode. ShowError maps the exception's error type to a title, a
 * message, support details and a button set. It then shows a fresh error view model through the
 * splash-screen workflow and waits for the pressed button. The settings and login mode are
 * captured once in the constructor and are not read again. IsLimitedModeApplicable is a separate
 * check that callers can make against the same captured state.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using Microsoft.Xaml.Behaviors.Core;


namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin
{
    class LimitedLoginWorkflow : ILimitedLoginWorkflow
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<ILoginErrorViewModel> _limitedLoginViewModelFactory;
        private readonly ISplashScreenWorkflow _splashScreenWorkflow;
        private readonly LoginMode _loginMode;
        private readonly string _lastLoginName;
        private readonly bool _isLoginUpgradeForApp;
        /// <summary>
        /// Chooses between the two default messages and decides whether the Limited mode button is
        /// offered, so GetMessage and GetButtons must agree on it.
        /// </summary>
        private readonly bool _hadWebSsoLessApplicationsLastTime;

        /// <summary>
        /// These strings, like some messages below, hold inline XAML elements with command
        /// bindings. They are markup rather than plain text and must stay well-formed.
        /// </summary>
        private const string AvailableLimitedModeMessage = "We are currently experiencing technical issues and working on it. Please try again later or run LanriTia in Limited mode to get direct access to your applications.";
        private const string UnavailableLimitedModeMessage = "We are currently experiencing technical issues and working on it. Please try again later or contact <Hyperlink Command=\"{Binding ContactsCommand}\">support</Hyperlink>.";

        public LimitedLoginWorkflow(IToolbarContext toolbarContext, Func<ILoginErrorViewModel> limitedLoginViewModelFactory, ISplashScreenWorkflow splashScreenWorkflow, AuthSettings authSettings, LoginMode loginMode)
        {
            _toolbarContext = toolbarContext;
            _limitedLoginViewModelFactory = limitedLoginViewModelFactory;
            _splashScreenWorkflow = splashScreenWorkflow;
            _loginMode = loginMode;
            // Any apps in the settings mark this login as an upgrade for apps, and that rules out
            // Limited mode.
            _isLoginUpgradeForApp = authSettings.Apps.Any();
            _lastLoginName = authSettings.LastLoginName;
            _hadWebSsoLessApplicationsLastTime = authSettings.HadWebSsoLessApplicationsLastTime;
        }

        public async Task<string> ShowError(LoginException exception)
        {
            return await ShowErrorInternal(GetTitle(exception), GetMessage(exception), GetDetailsForSupport(exception), GetButtons(exception));
        }

        private async Task<string> ShowErrorInternal(string title, string errorMessage, string detailsForSupport, LoginErrorButtons loginErrorButtons)
        {
            var limitedLoginViewModel = _limitedLoginViewModelFactory();
            // The view model is shown before ShowError is awaited, so the dialog is on screen
            // while the code waits for a button.
            await _splashScreenWorkflow.Show(limitedLoginViewModel);
            // Only an exact RunInLimitedMode result counts, and any other button returns null.
            // Limited mode returns the last login name, which can itself be null.
            var limitedMode = (await limitedLoginViewModel.ShowError(title, errorMessage, detailsForSupport, loginErrorButtons)) == LoginErrorButtons.RunInLimitedMode;
            return limitedMode ? _lastLoginName : null;
        }

        private string GetTitle(LoginException exception)
        {
            switch (exception.ErrorType)
            {
                case LoginErrorType.InvalidAzureMfaAccount:
                    return "Authentication Error";
                case LoginErrorType.LoginUrlUnavailable:
                    return "Authentication Error";
                case LoginErrorType.MissingWebSsoIWAMapping:
                    return "LanriTia Authentication Failed Due to Account Configuration Issue";
                case LoginErrorType.WebSSOError:
                    return "LanriTia Authentication Failed: WebSSO System Fault";
                case LoginErrorType.IncorrectAuthenticationType:
                    return "LanriTia is unable to login using current login type";
                default:
                    return "LanriTia Authentication Failed Due to Technical Issue";
            }
        }

        private string GetMessage(LoginException exception)
        {
            switch (exception.ErrorType)
            {
                case LoginErrorType.InvalidAzureMfaAccount:
                    return "<Run Foreground = \"{StaticResource FillTextErrorBrush}\"> Invalid Microsoft Authenticator account.</Run>";
                case LoginErrorType.LoginUrlUnavailable:
                    return "<Run>Login with Microsoft Authenticator is currently unavailable because of a technical problem &#x2014; our team is working to solve this. Please contact our support team if the problem persists:&#160;</Run> "
                        + "<Hyperlink Command=\"{Binding MailtoCommand}\" CommandParameter=\"mailto:sso-support@helpdesk.example\">sso-support@helpdesk.example</Hyperlink>";
                case LoginErrorType.MissingWebSsoIWAMapping:
                    return "To enable integrated windows authentication, 'SsoActiveDirectoryId' value should be mapped to user's Windows login. Please contact WebSSO support team to apply this mapping.";
                case LoginErrorType.IncorrectAuthenticationType:
                    return exception.Message;
                default:
                    // The default branch covers every other error type. Users with
                    // HadWebSsoLessApplicationsLastTime set get the message offering Limited mode;
                    // all others get the support link.
                    if (!_hadWebSsoLessApplicationsLastTime)
                        return UnavailableLimitedModeMessage;

                    return AvailableLimitedModeMessage;
            }
        }

        private string GetDetailsForSupport(LoginException loginException)
        {
            // Gives local time in general format and the message, then an optional last login name
            // and, after a blank line, the inner exception's full text. For example: '<time>:
            // Timeout', then 'Last login name: user1'.
            string details = $"{DateTime.Now:G}: {loginException.Message}" ;
            if (!string.IsNullOrEmpty(_lastLoginName))
            {
                details += Environment.NewLine + "Last login name: " + _lastLoginName;
            }

            if (!ReferenceEquals(loginException.InnerException, null))
            {
                details += $"{Environment.NewLine}{Environment.NewLine}Inner exception: {loginException.InnerException}";
            }

            return details;
        }

        private LoginErrorButtons GetButtons(LoginException exception)
        {
            switch (exception.ErrorType)
            {
                // These three send the user back to the login form. IncorrectAuthenticationType
                // only allows cancelling.
                case LoginErrorType.InvalidAzureMfaAccount:
                case LoginErrorType.MissingWebSsoIWAMapping:
                case LoginErrorType.LoginUrlUnavailable:
                    return LoginErrorButtons.GoToLogin;
                case LoginErrorType.IncorrectAuthenticationType:
                    return LoginErrorButtons.Cancel;
                default:
                    // The buttons are flags, so Limited mode is added alongside TryAgain rather
                    // than replacing it.
                    return
                        _hadWebSsoLessApplicationsLastTime ?
                        LoginErrorButtons.TryAgain | LoginErrorButtons.RunInLimitedMode
                        : LoginErrorButtons.TryAgain;
            }
        }

        public bool IsLimitedModeApplicable(LoginErrorType? loginErrorType = null)
        {
            // A null error type passes the first two checks. Called with no argument, this
            // therefore tests only the mode, the app upgrade, the internal location and the last
            // login name. An empty name still passes, because only null is rejected.
            return
                loginErrorType != LoginErrorType.InvalidAzureMfaAccount &&
                loginErrorType != LoginErrorType.LoginUrlUnavailable &&
               _loginMode == LoginMode.Primary &&
               !_isLoginUpgradeForApp &&
               _toolbarContext.Location.IsInternal &&
               !ReferenceEquals(_lastLoginName, null);
        }
    }

}
