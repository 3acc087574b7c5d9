/*
 * Runs one web sign-in attempt and turns it into a single ISession task. PerformWebLogin starts a
 * background run that waits for the view's browser and then lets the browser controller sign in.
 * The first of a session, a failure, a cancellation, a login-type switch or a register-device
 * request settles the outcome, and later ones are ignored. The controller's state changes and
 * callbacks drive the wait indicator, its text and the window flash on the shared
 * BrowserLoginViewModel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin.BrowserLogin;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    /// <summary>
    /// Web sign-in screen. Once the view has handed in its browser, the browser controller runs the
    /// sign-in in it and PerformWebLogin completes with its session. The page's calls come back
    /// through IWebLoginBrowserCallback: a switch to another login type ends the sign-in with
    /// ChangeLoginTypeException, the Norteno help replaces the browser until its go-back, and its
    /// register-device step asks the workflow for the web login's register-device command
    /// (ForceWebLoginException). Closing the screen cancels the sign-in.
    /// </summary>
    [ManualRegistration]
    internal class WebLoginViewModel : ViewModelBase, IWebLoginViewModel, IWebLoginBrowserCallback, IFlashWindowSender
    {
        private static readonly ILog Log = LogManager.GetLogger<WebLoginViewModel>();

        private readonly IWebLoginBrowserController _browserController;
        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly AuthSettings _authSettings;
        private readonly LoginSettings _loginSettings;
        private readonly BrowserLoginViewModel _browserContent = new BrowserLoginViewModel();
        /// <summary>
        /// Completed by the first browser the view hands in; later browsers are ignored. Close
        /// cancels it, so a run still waiting for a browser ends.
        /// </summary>
        private readonly TaskCompletionSource<IComWebBrowser> _browserReady = new TaskCompletionSource<IComWebBrowser>();
        /// <summary>
        /// The attempt's one result. The run, Close, ChangeLoginType and the register-device
        /// command all race to set it, and only the first takes effect.
        /// </summary>
        private readonly TaskCompletionSource<ISession> _outcome = new TaskCompletionSource<ISession>();
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private bool _browserVisible = true;
        /// <summary>
        /// Starts as the settings' initial user name and is replaced by the name ShowNortenoHelp
        /// receives. The register-device request carries its latest value.
        /// </summary>
        private string _userName;

        public event Action FlashWindow = () => { };

        public WebLoginViewModel(IWebLoginBrowserController browserController, Func<ISupportService> supportServiceFactory,
            INortenoHelpFactory nortenoHelpFactory, AuthSettings authSettings, LoginSettings loginSettings)
        {
            _browserController = browserController;
            _supportServiceFactory = supportServiceFactory;
            _authSettings = authSettings;
            _loginSettings = loginSettings;
            _userName = loginSettings.InitialUserName;

            // The header's switch action passes the settings' own login type to ChangeLoginType.
            HeaderViewModel = new LoginSwitchHeaderViewModel(loginSettings.LoginMode, loginSettings.LoginType,
                () => ChangeLoginType(loginSettings.LoginType), authSettings.GetPrimaryApp());
            // Go-back shows the browser again. Register-device fails the outcome with
            // ForceWebLoginException for RegisterSecurityDevice and the current _userName. Closing
            // the help closes the whole screen.
            NortenoHelpContent = nortenoHelpFactory.CreateHelpVm(
                new ActionCommand(() => BrowserVisible = true),
                new ActionCommand(() => _outcome.TrySetException(new ForceWebLoginException(ForceWebLoginCommand.RegisterSecurityDevice, _userName))),
                new CloseRequestHandlerHolder { Close = Close });

            _browserContent.BrowserSet += browser => _browserReady.TrySetResult(browser);
            _browserController.StateChanged += OnStateChanged;
        }

        public ILoginSwitchHeaderViewModel HeaderViewModel { get; }

        public IBrowserLoginViewModel BrowserContent => _browserContent;

        public INortenoHelpViewModel NortenoHelpContent { get; }

        /// <summary>
        /// The toolbar's own sign-in page is shown in the toolbar's style; a secondary sign-in shows
        /// the page as it comes.
        /// </summary>
        public bool ToolbarStylized => _loginSettings.LoginMode == LoginMode.Primary;

        public bool BrowserVisible
        {
            get => _browserVisible;
            private set
            {
                if (value == _browserVisible) return;
                _browserVisible = value;
                OnPropertyChanged();
            }
        }

        public Task<ISession> PerformWebLogin()
        {
            // The run is not awaited here but handed to TaskHelper.IgnoreAwait with the log, so
            // callers observe only the outcome task.
            TaskHelper.IgnoreAwait(RunInBrowser(), Log, "Web login failed");
            return _outcome.Task;
        }

        private async Task RunInBrowser()
        {
            try
            {
                // If Close came first, this await throws a TaskCanceledException, which is an
                // OperationCanceledException, so the outcome ends cancelled.
                var browser = await _browserReady.Task;
                var session = await _browserController.PerformWebLogin(this, browser, _authSettings, _loginSettings, _cancellation.Token);
                _outcome.TrySetResult(session);
            }
            catch (OperationCanceledException)
            {
                _outcome.TrySetCanceled();
            }
            catch (Exception e)
            {
                _outcome.TrySetException(e);
            }
        }

        public void Close()
        {
            Log.Info("User closed web login");
            // The outcome is cancelled before the token, so anything the aborted controller call
            // throws afterwards meets an already-settled outcome and is dropped.
            _outcome.TrySetCanceled();
            _browserReady.TrySetCanceled();
            _cancellation.Cancel();
        }

        /// <summary>
        /// States not listed here change nothing on the screen.
        /// </summary>
        private void OnStateChanged(WebLoginState state)
        {
            switch (state)
            {
                case WebLoginState.InitializingBrowser:
                    Initializing();
                    break;
                case WebLoginState.BrowserInitialized:
                    Initialized();
                    break;
                case WebLoginState.AuthenticatingWithCtSession:
                    _browserContent.WaitingText = "Signing in...";
                    _browserContent.ShowWaitIndicator = true;
                    break;
            }
        }

        public void SetHeight(int height)
        {
            // The page's int height becomes the double that the browser area holds, replacing the
            // initial NaN.
            _browserContent.WebControlHeight = height;
        }

        public void Initializing()
        {
            _browserContent.WaitingText = "Loading...";
            _browserContent.ShowWaitIndicator = true;
        }

        public void Initialized()
        {
            _browserContent.ShowWaitIndicator = false;
            // Initialized and Failed both hide the indicator and raise FlashWindow, whose default
            // empty handler makes the call safe without subscribers.
            FlashWindow();
        }

        public void Failed()
        {
            _browserContent.ShowWaitIndicator = false;
            FlashWindow();
        }

        public void ChangeLoginType(LoginType loginType, string message = null)
        {
            _outcome.TrySetException(new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice, loginType, message));
        }

        public void OpenContacts()
        {
            // The support service is resolved and the contact details are opened on the thread
            // pool, so this callback returns at once; failures go to the log.
            TaskHelper.IgnoreAwait(TaskHelper.RunOnThreadPool(() => _supportServiceFactory().OpenContactDetailsAsync()),
                Log, "Failed to open support contacts");
        }

        public void ShowNortenoHelp(string userName)
        {
            _userName = userName;
            // Hiding the browser is what brings the Norteno help into view; its go-back command
            // sets this back to true.
            BrowserVisible = false;
        }
    }
}
