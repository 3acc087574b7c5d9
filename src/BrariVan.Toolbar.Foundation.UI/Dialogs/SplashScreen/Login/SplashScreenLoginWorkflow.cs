/*
 * Runs the splash screen's login steps: choosing a login type, logging in through a native form,
 * and logging in through a web form. Each entry point builds its view models or controllers from
 * the injected factories, shows them through the shared splash screen workflow, and awaits the
 * resulting session or choice. The web path first checks the installed Internet Explorer version
 * and applies an internet option for OIDC. It then retries in a loop, reporting every failure both
 * to the MIS service and to the limited login error dialog. The chosen login type is kept in
 * _lastLoginType between calls, seeded in the constructor from the stored auth settings.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.WinRegistry;
using Microsoft.Win32;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    class SplashScreenLoginWorkflow : ILoginWorkflow
    {
        private static readonly ILog Log = LogManager.GetLogger<SplashScreenLoginWorkflow>();

        /// <summary>
        /// Passed as the value of INTERNET_OPTION_SUPPRESS_BEHAVIOR; applied only for OIDC
        /// logins.
        /// </summary>
        private const int InternetSuppressCookiePersist = 3;

        private readonly ISplashScreenWorkflow _splashScreenWorkflow;
        private readonly ILoginSelectionViewModelFactory _loginSelectionViewModelFactory;
        private readonly IWebLoginViewModelFactory _webLoginViewModelFactory;
        /// <summary>
        /// Creates the error view shown when the Internet Explorer check fails; a new instance is
        /// made for each failure.
        /// </summary>
        private readonly Func<ILoginErrorViewModel> _webLoginErrorViewModelFactory;
        private readonly IPerformanceMonitor _performanceMonitor;
        private readonly IBasicLoginControllerFactory _basicLoginControllerFactory;
        private readonly INativeFormAuthenticatorFactory _nativeFormAuthenticatorFactory;
        private readonly ILimitedLoginWorkflowFactory _limitedLoginWorkflowFactory;
        private readonly IWinRegistryService _winRegistryService;

        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly IMISPublicServiceClient _misPublicServiceClient;

        private readonly LoginMode _loginMode;
        private readonly AuthSettings _authSettings;
        /// <summary>
        /// Login type preselected in the selection dialog; starts from the provider's initial
        /// choice and is overwritten by each SelectLoginType result.
        /// </summary>
        private LoginType? _lastLoginType;

        public SplashScreenLoginWorkflow(
            ILoginSelectionViewModelFactory loginSelectionViewModelFactory,
            IWebLoginViewModelFactory webLoginViewModelFactory,
            Func<ILoginErrorViewModel> webLoginErrorViewModelFactory,
            IBasicLoginControllerFactory basicLoginControllerFactory,
            INativeFormAuthenticatorFactory nativeFormAuthenticatorFactory,
            ILimitedLoginWorkflowFactory limitedLoginWorkflowFactory,
            IWinRegistryService winRegistryService,
            IPerformanceMonitor performanceMonitor,
            ISplashScreenWorkflow splashScreenWorkflow,
            IRequiredAuthenticationProvider requiredAuthenticationProvider,
            IMISPublicServiceClient misPublicServiceClient,
            LoginMode loginMode,
            AuthSettings authSettings)
        {
            _splashScreenWorkflow = splashScreenWorkflow;
            _loginSelectionViewModelFactory = loginSelectionViewModelFactory;
            _webLoginViewModelFactory = webLoginViewModelFactory;
            _webLoginErrorViewModelFactory = webLoginErrorViewModelFactory;
            _basicLoginControllerFactory = basicLoginControllerFactory;
            _nativeFormAuthenticatorFactory = nativeFormAuthenticatorFactory;
            _limitedLoginWorkflowFactory = limitedLoginWorkflowFactory;
            _winRegistryService = winRegistryService;
            _performanceMonitor = performanceMonitor;
            _loginMode = loginMode;
            _authSettings = authSettings;
            _misPublicServiceClient = misPublicServiceClient;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            // Combines the last used type, the required authentication and the secondary MSA
            // setting into the type preselected the first time the selection dialog appears.
            _lastLoginType = _requiredAuthenticationProvider.GetInitialLoginType(authSettings.LastLoginType, authSettings.RequiredAuthentication, authSettings.UseSecondaryMsaLogin);
        }

        /// <summary>
        /// Each call builds a fresh chain: a limited login workflow, then a basic login controller
        /// that uses it, then the native form authenticator around that controller. The session
        /// comes from the authenticator, and any exception reaches the caller unchanged.
        /// </summary>
        public async Task<ISession> LoginByNativeForm(string initialUsername, LoginType loginType, Exception previousLoginException, string message = null)
        {
            Log.Info("Get basic authenticator action");
            var loginSettings =
                new LoginSettings(_loginMode, loginType, initialUsername, previousLoginException, message);
            var limitedLoginWorkflow = _limitedLoginWorkflowFactory.Create(_splashScreenWorkflow, _authSettings, _loginMode);
            var basicLoginController = _basicLoginControllerFactory.Create(_splashScreenWorkflow, limitedLoginWorkflow,
                _performanceMonitor, _authSettings, loginSettings);
            var nativeFormAuthenticator =
                _nativeFormAuthenticatorFactory.Create(basicLoginController, _authSettings, loginSettings);
            return await nativeFormAuthenticator.PerformAuthentication();
        }

        /// <summary>
        /// command may be replaced by a forced-login mapping for one attempt; sourceCommand keeps
        /// the caller's value so it can be restored after an error.
        /// </summary>
        public async Task<ISession> LoginByWebForm(string initialUsername, LoginType loginType, string message = null, string password = null, string command = null)
        {
            var sourceCommand = command;
            Log.Info("Login by Web form action");
            var limitedLoginWorkflow = _limitedLoginWorkflowFactory.Create(_splashScreenWorkflow, _authSettings, _loginMode);

            try
            {
                // An out-of-date browser is reported through the limited login error dialog and
                // then turned into a login type change, so the caller picks another type instead
                // of retrying the web login.
                await CheckIEVersion(loginType);
            }
            catch (LoginException ex)
            {
                await limitedLoginWorkflow.ShowError(ex);
                throw new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice);
            }

            // Applied once before the loop, so every retry runs with the same internet option.
            ApplyInternetSettings(loginType);

            // Loops until success, cancellation, a login-type change, or a non-null result from
            // the error dialog; only types other than OIDC and AzureMFA retry here.
            while (true)
            {
                LoginException loginException;

                try
                {
                    // Settings and view model are rebuilt on every pass with the current command,
                    // so a forced login command reaches the next attempt.
                    var loginSettings = new LoginSettings(_loginMode, loginType, initialUsername, null, message, password, command);
                    var viewModel = _webLoginViewModelFactory.Create(_authSettings, loginSettings);
                    await _splashScreenWorkflow.Show(viewModel);
                    return await viewModel.PerformWebLogin();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and login type changes skip the reporting and error dialog
                    // below and go straight to the caller.
                    throw;
                }
                catch (ChangeLoginTypeException)
                {
                    throw;
                }
                catch (ForceWebLoginException forceException)
                {
                    // A forced web login swaps in the mapped command and retries at once, without
                    // the error dialog or failed-login report.
                    command = ForceWebLoginException.ForceWebLoginCommandMap[forceException.Command];
                    continue;
                }
                catch (LoginException ex)
                {
                    Log.Error($"Error on web login with {ex.ErrorType}", ex);
                    loginException = ex;
                }
                catch (Exception ex)
                {
                    Log.Error("Error on web login", ex);
                    // Any other exception is wrapped with LoginErrorType.Unknown, so the reporting
                    // and dialog below handle a single exception type.
                    loginException = new LoginException("Unhandled error occurred during login. See inner exception for details", LoginErrorType.Unknown, ex);
                }

                // Restores the caller's command, so a forced command applies only to the attempt
                // that directly followed the force request.
                command = sourceCommand;
                
                var errorType = FailedLoginAnalyticsHelper.ConvertLoginErrorType(FailedLoginAnalyticsHelper.ExtractLoginErrorType(loginException));
                // The failed-login report is not awaited, so a slow or failing MIS call does not
                // delay the error dialog; the exception's user name is used when present,
                // otherwise the initial one.
                TaskHelper.IgnoreAwait(_misPublicServiceClient.RegisterFailedLoginEvent(loginType, errorType, loginException.UserName ?? initialUsername));
                
                // A non-null result from the dialog ends the loop with a session built from it;
                // null continues according to the login type.
                var shouldRetry = await limitedLoginWorkflow.ShowError(loginException);
                
                if (shouldRetry != null)
                {
                    return new WebSSOLessSession(shouldRetry);
                }

                // OIDC and AzureMFA do not retry in place; each tells the caller to switch type with
                // its own reason.
                if (loginType == LoginType.OIDC)
                {
                    throw new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice);
                }

                if (loginType == LoginType.AzureMFA)
                {
                    throw new ChangeLoginTypeException(ChangeLoginTypeReason.MsaUnavailable);
                }
            }
        }

        /// <summary>
        /// Only OIDC changes the option; other types leave whatever is already set.
        /// </summary>
        private void ApplyInternetSettings(LoginType loginType)
        {
            if (loginType == LoginType.OIDC)
            {
                InternetOptionHelper.SetOption(
                    InternetOption.INTERNET_OPTION_SUPPRESS_BEHAVIOR,
                    InternetSuppressCookiePersist
                );
            }
        }

        /// <summary>
        /// Shows the selection dialog preselected with the last type and awaits the user's pick,
        /// which becomes the preselection for the next call.
        /// </summary>
        public async Task<LoginType> SelectLoginType(DataAccess.MyAppsService.RequiredAuthentication requiredAuthentication)
        {
            Log.Info("Select login type action");
            var viewModel = _loginSelectionViewModelFactory.Create(requiredAuthentication, _requiredAuthenticationProvider, _lastLoginType);
            await _splashScreenWorkflow.Show(viewModel);
            var resultingTask = await viewModel.ResultingTask;
            _lastLoginType = resultingTask;
            return _lastLoginType.Value;
        }

        /// <summary>
        /// Returns quietly when the major version is 8 or more, when the registry key is missing,
        /// or when reading or parsing throws. Only a readable version that is older or unparsable
        /// shows the error view and throws UnsupportedIeVersion.
        /// </summary>
        private async Task CheckIEVersion(LoginType loginType)
        {
            string version;

            try
            {
                var key = _winRegistryService.OpenRegistryKey(Registry.LocalMachine, @"Software\Microsoft\Internet Explorer", false);
                if (key == null)
                {
                    return;
                }
                // A null value makes the Split call below throw, which the catch treats as
                // passing.
                version = key.GetValue("Version");
                // Versions whose major part is 8 or higher pass; any lower or unparsable value
                // falls through to the error.
                int majorVersion;
                // For example, "11.0.9600" gives major 11 and passes, while "7.0.5730" gives 7 and
                // fails.
                if (int.TryParse(version.Split('.')[0], out majorVersion) && majorVersion >= 8)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error while checking IE version. Continue without it", ex);
                return;
            }

            // The error view is shown before throwing; the calling web login then also passes the
            // exception to the limited login error dialog.
            var vm = _webLoginErrorViewModelFactory();
            await _splashScreenWorkflow.Show(vm);
            // Converts the login type to its display name with the invariant culture for the
            // message text.
            var loginTypeName = new LoginTypeToStringConverter()
               .Convert(loginType, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);
            throw new LoginException($"LanriTia is unable to login using {loginTypeName}. Your Microsoft Internet Explorer {version} is out of date. Internet Explorer of version 8 or higher is required. Please contact your local IT support for assistance.", LoginErrorType.UnsupportedIeVersion);
        }
    }
}
