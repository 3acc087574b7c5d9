/*
 * Drives the sign-in step screens through the product's controller and view-model factories. Each
 * test builds a new controller with Controller() and calls one step method on it. It then reads
 * the view model the controller handed to the Splash workflow and runs that screen's commands,
 * which settles the task the step returned. The web sign-in tests skip the controller: they build
 * the web login view model through its factory and drive it through BrowserController, which keeps
 * what the view model passes in and lets the test complete, raise state or call back. xUnit
 * creates a new class instance for each test, so _splash and _opened start empty every time.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.PasswordExpiring;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.Login
{
    // The sign-in steps after the login form, as the splash-screen login controller runs them: the
    // controller built by its factory over the real step factories shows each step's screen and
    // waits for the user's answer; the tests answer on the screen the controller showed.
    public class SignInStepScreensTests
    {
        /// <summary>
        /// The SecurId sign-in settings; Controller passes this same Auth and Settings pair to
        /// every controller it builds.
        /// </summary>
        private static readonly AuthSettings Auth = new AuthSettings(LoginScope.MainLogin,
            BrariVan.Toolbar.DataAccess.MyAppsService.RequiredAuthentication.Any, "user", false, LoginType.SecurId);
        private static readonly LoginSettings Settings = new LoginSettings(LoginMode.Primary, LoginType.SecurId, "user");

        /// <summary>
        /// Holds only the screen shown last, so each test reads it right after the step call that
        /// showed the screen it wants to check.
        /// </summary>
        private readonly Splash _splash = new Splash();
        /// <summary>
        /// URLs the browser service was asked to open, in call order; the password-expiry test
        /// expects exactly one entry here.
        /// </summary>
        private readonly List<string> _opened = new List<string>();

        /// <summary>
        /// Show only stores the content and returns a completed task, so the controller's calls to
        /// show a screen never wait.
        /// </summary>
        private sealed class Splash : ISplashScreenWorkflow
        {
            public ISplashScreenContent Shown;
            public Task Show(ISplashScreenContent splashScreenContent)
            {
                Shown = splashScreenContent;
                return Task.FromResult(0);
            }
            public void Dispose() { }
        }

        /// <summary>
        /// Builds the controller over the real step factories, with their dependencies configured
        /// by member name. The environment reached through context.Location.Environment supplies
        /// the change-password and security-question URLs, and the browser service records each URL
        /// instead of opening it.
        /// </summary>
        private IBasicLoginController Controller()
        {
            // The login view model only needs a WorkflowActions stream; nothing is pushed on this
            // Subject in these tests.
            var loginViewModel = new ToolbarUpdaterTests.Fake<ILoginViewModel>().Returns("WorkflowActions", new Subject<WorkflowAction>()).Object;
            var loginViewModels = new ToolbarUpdaterTests.Fake<ILoginViewModelFactory>().Returns("Create", loginViewModel).Object;
            var helpService = new ToolbarUpdaterTests.Fake<ISecureIdHelpService>().Object;
            // OpenUrlAsync appends its first argument and completes at once, which lets a test
            // check _opened as soon as it has awaited the command that opens the page.
            var browser = new ToolbarUpdaterTests.Fake<IDefaultBrowserService>().On("OpenUrlAsync", a => { _opened.Add((string)a[0]); return Task.FromResult(0); }).Object;
            var environment = new ToolbarUpdaterTests.Fake<BrariVan.Toolbar.Foundation.Configuration.Locations.IEnvironment>()
                .Returns("ChangePasswordUri", new Uri("https://sso.example/change"))
                .Returns("SetSecurityQuestionUrl", new Uri("https://sso.example/questions")).Object;
            var location = new ToolbarUpdaterTests.Fake<BrariVan.Toolbar.Foundation.Configuration.Locations.ILocation>().Returns("Environment", environment).Object;
            var context = new ToolbarUpdaterTests.Fake<IToolbarContext>().Returns("Location", location).Object;
            // The main-thread scheduler's Invoke runs the action inline and returns null, so
            // anything the controller marshals runs synchronously inside the calling test.
            var factory = new SplashScreenBasicLoginControllerFactory(loginViewModels,
                new NextTokenViewModelFactory(() => helpService), new NewPinViewModelFactory(helpService),
                new PasswordExpiringViewModelFactory(context, () => browser), new SetSecurityQuestionsViewModelFactory(context, () => browser),
                new ToolbarUpdaterTests.Fake<ISplashScreenProgressViewModelFactory>().Object,
                new ToolbarUpdaterTests.Fake<IMainThreadScheduler>().On("Invoke", a => { ((Action)a[0])(); return null; }).Object);
            // Passing _splash is what makes every screen this controller shows land in
            // _splash.Shown.
            return factory.Create(_splash, new ToolbarUpdaterTests.Fake<ILimitedLoginWorkflow>().Object, new PerfMonitor(), Auth, Settings);
        }

        [Fact]
        public async Task The_next_token_step_hands_over_the_entered_token_and_cancel_goes_back()
        {
            var controller = Controller();

            var token = controller.GetNextTokenFromUser();
            var screen = Assert.IsAssignableFrom<INextTokenViewModel>(_splash.Shown);
            // Continue stays disabled until a token has been entered.
            Assert.False(screen.ContinueCommand.CanExecute(null));
            screen.NextToken = "123456".ToSecureString();
            screen.ContinueCommand.Execute(null);
            // The token comes back through the awaited task as a SecureString, and ToPlainString
            // turns it into text so it can be compared.
            Assert.Equal("123456", (await token).ToPlainString());

            // A second token request builds a new screen instead of reusing the first one, and
            // Cancel on that screen faults the request with a cancellation.
            var second = controller.GetNextTokenFromUser();
            Assert.NotSame(screen, _splash.Shown);
            ((INextTokenViewModel)_splash.Shown).CancelCommand.Execute(null);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => second);
        }

        [Fact]
        public async Task The_new_pin_step_asks_again_until_both_entries_match_and_is_reused_after_each_attempt()
        {
            var controller = Controller();

            var pin = controller.GetNewPinFromUser();
            var screen = Assert.IsAssignableFrom<INewPinViewModel>(_splash.Shown);
            // Continue with nothing entered leaves the task pending and puts an error on the first
            // PIN field.
            screen.ContinueCommand.Execute(null);
            Assert.NotNull(screen.NewPinError);
            screen.NewPin = "1234".ToSecureString();
            screen.NewPinConfirmation = "1235".ToSecureString();
            // With 1234 against 1235 the error moves to the confirmation field, the first field's
            // error is cleared, and the task still waits.
            screen.ContinueCommand.Execute(null);
            Assert.Null(screen.NewPinError);
            Assert.NotNull(screen.NewPinConfirmationError);
            Assert.False(pin.IsCompleted);

            screen.NewPinConfirmation = "1234".ToSecureString();
            screen.ContinueCommand.Execute(null);
            Assert.Equal("1234", (await pin).ToPlainString());

            // Once the attempt is marked handled, the next request shows the same screen again
            // with the PIN field cleared, so a retry starts blank.
            controller.GetNewPinAttemptHandled();
            var next = controller.GetNewPinFromUser();
            Assert.Same(screen, _splash.Shown);
            Assert.Null(screen.NewPin);
            Assert.False(next.IsCompleted);
            screen.CancelCommand.Execute(null);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => next);
        }

        [Fact]
        public async Task The_password_expiry_warning_lets_the_sign_in_go_on_and_opens_the_change_password_page()
        {
            var controller = Controller();

            // The 3 passed here reaches the message text as "Your password expires in 3 days."
            var warning = controller.WarnPasswordExpiring(3);
            var screen = Assert.IsAssignableFrom<IPasswordExpiringViewModel>(_splash.Shown);
            Assert.Equal("Your password expires in 3 days.", ((PasswordExpiringViewModel)screen).Message);
            // The change-password command is async, so awaiting it makes sure the browser call is
            // recorded before _opened is checked; opening the page does not finish the warning.
            await ((BrariVan.Toolbar.Foundation.UI.Common.Commands.IAsyncCommand)screen.ChangePasswordCommand).ExecuteAsync(null);
            Assert.Equal(new[] { "https://sso.example/change" }, _opened);
            Assert.False(warning.IsCompleted);

            // Only Continue completes the warning task, and it also hides the screen.
            screen.ContinueCommand.Execute(null);
            await warning;
            Assert.False(screen.IsVisible);
        }

        /// <summary>
        /// SetNow answers true, while Skip and closing the screen both answer false.
        /// </summary>
        [Theory]
        [InlineData("SetNow", true)]
        [InlineData("Skip", false)]
        [InlineData("Close", false)]
        public async Task The_security_questions_step_answers_whether_to_set_them_through_the_web_login(string answer, bool expected)
        {
            var controller = Controller();

            var result = controller.ShowSetSecurityQuestions();
            // IsType asks for the exact view model class, because Close is called on the class
            // itself in the third case.
            var screen = Assert.IsType<SetSecurityQuestionsViewModel>(_splash.Shown);
            if (answer == "SetNow") screen.SetNowCommand.Execute(null);
            else if (answer == "Skip") screen.SkipCommand.Execute(null);
            else screen.Close();

            Assert.Equal(expected, await result);
        }

        // The web sign-in screen: the browser controller runs once the view hands in its browser;
        // the page's switch to another login type or the user closing the screen end the sign-in.
        private sealed class BrowserController : IWebLoginBrowserController
        {
            /// <summary>
            /// The test completes this to decide how the web login ends; PerformWebLogin returns
            /// its task.
            /// </summary>
            public readonly TaskCompletionSource<ISession> Session = new TaskCompletionSource<ISession>();
            /// <summary>
            /// Null until the view model starts the browser controller; the tests then call back
            /// into the sign-in through it.
            /// </summary>
            public IWebLoginBrowserCallback Callback;
            public IComWebBrowser Browser;
            /// <summary>
            /// Kept so the closing test can check that closing the screen cancelled this token.
            /// </summary>
            public System.Threading.CancellationToken Token;
            /// <summary>
            /// Starts with an empty handler, so Raise works even when nothing has subscribed.
            /// </summary>
            public event Action<WebLoginState> StateChanged = _ => { };

            public Task<ISession> PerformWebLogin(IWebLoginBrowserCallback browserCallback, IComWebBrowser browser, AuthSettings authSettings,
                LoginSettings loginSettings, System.Threading.CancellationToken cancellationToken)
            {
                Callback = browserCallback;
                Browser = browser;
                Token = cancellationToken;
                return Session.Task;
            }

            public void Raise(WebLoginState state) => StateChanged(state);
        }

        /// <summary>
        /// Creates the web login screen with the Password login type and checks that the factory
        /// keeps it as its current screen.
        /// </summary>
        private static IWebLoginViewModel WebLogin(BrowserController controller)
        {
            var factory = new WebLoginViewModelFactory(() => controller, () => new ToolbarUpdaterTests.Fake<ISupportService>().Object,
                new ToolbarUpdaterTests.Fake<INortenoHelpFactory>().Object);
            var screen = factory.Create(Auth, new LoginSettings(LoginMode.Primary, LoginType.Password, "user"));
            Assert.Same(screen, factory.GetCurrent());
            return screen;
        }

        [Fact]
        public async Task The_web_login_runs_in_the_browser_the_view_hands_in_and_completes_with_its_session()
        {
            var controller = new BrowserController();
            var screen = WebLogin(controller);

            var login = screen.PerformWebLogin();
            // PerformWebLogin does not start the browser controller yet; the callback stays null
            // until the view hands in its browser.
            Assert.Null(controller.Callback);
            var browser = new ToolbarUpdaterTests.Fake<IComWebBrowser>().Object;
            // Setting the browser is what starts the browser controller, with this same browser
            // object.
            screen.BrowserContent.Browser = browser;
            Assert.Same(browser, controller.Browser);

            // InitializingBrowser turns the wait indicator on, and the callback's Initialized
            // turns it off again.
            controller.Raise(WebLoginState.InitializingBrowser);
            Assert.True(screen.BrowserContent.ShowWaitIndicator);
            controller.Callback.Initialized();
            Assert.False(screen.BrowserContent.ShowWaitIndicator);

            var session = new ToolbarUpdaterTests.Fake<ISession>().Object;
            // The session set here comes out of the screen's login task unchanged.
            controller.Session.SetResult(session);
            Assert.Same(session, await login);
        }

        [Fact]
        public async Task The_web_login_ends_on_a_login_type_switch_from_the_page_or_when_the_user_closes_it()
        {
            var switching = new BrowserController();
            var switched = WebLogin(switching);
            var login = switched.PerformWebLogin();
            switched.BrowserContent.Browser = new ToolbarUpdaterTests.Fake<IComWebBrowser>().Object;
            // A login type switch requested by the page faults the login with
            // ChangeLoginTypeException carrying the requested type.
            switching.Callback.ChangeLoginType(LoginType.SecurId, "use your token");
            var change = await Assert.ThrowsAsync<ChangeLoginTypeException>(() => login);
            Assert.Equal(LoginType.SecurId, change.LoginType);

            var closing = new BrowserController();
            var closed = WebLogin(closing);
            var cancelled = closed.PerformWebLogin();
            closed.BrowserContent.Browser = new ToolbarUpdaterTests.Fake<IComWebBrowser>().Object;
            // Closing ends the login with a cancellation even though Session is never completed,
            // and it cancels the token the browser controller was given.
            closed.Close();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
            Assert.True(closing.Token.IsCancellationRequested);
        }
    }
}
