using System;
using System.Collections.Generic;
using System.Net;
using System.Reactive.Subjects;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LimitedLogin;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.WinRegistry;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.Login
{
    // The splash-screen sign-in as the toolbar's login workflow runs it: the native form's
    // authenticator against the sign-in client, and the workflow that builds it. The sign-in server
    // and the screens are stand-ins; the authenticator and the workflow are the product's.
    public class SplashScreenLoginTests
    {
        private static readonly AuthSettings Auth = new AuthSettings(LoginScope.MainLogin,
            BrariVan.Toolbar.DataAccess.MyAppsService.RequiredAuthentication.Any, "last.user", false, LoginType.Password);

        private static ISession Session() => new ToolbarUpdaterTests.Fake<ISession>().Object;

        private static LoginAttemptResult Entered(string user, string password) =>
            new LoginAttemptResult(LoginAttemptResultType.CredentialEntered, new NetworkCredential(user, password));

        // The login screen: hands out the queued attempts (then waits forever) and records what it is told.
        private sealed class Screen : IBasicLoginController
        {
            public readonly Subject<WorkflowAction> Actions = new Subject<WorkflowAction>();
            public readonly Queue<LoginAttemptResult> Attempts = new Queue<LoginAttemptResult>();
            public readonly List<string> Shown = new List<string>();

            public bool DebugSkipRetry => false;
            public IObservable<WorkflowAction> WorkflowActions => Actions;

            public Task<LoginAttemptResult> GetLoginAttemptFromUser()
            {
                Shown.Add("prompt");
                return Attempts.Count > 0 ? Task.FromResult(Attempts.Dequeue()) : new TaskCompletionSource<LoginAttemptResult>().Task;
            }

            public Task<SecureString> GetNextTokenFromUser() => throw new NotSupportedException();
            public Task<SecureString> GetNewPinFromUser() => throw new NotSupportedException();
            public void LoginAttemptHandled() => Shown.Add("handled");
            public void GetNewPinAttemptHandled() { }
            public Task<bool> ShowSetSecurityQuestions() => Task.FromResult(false);
            public Task WarnPasswordExpiring(int passwordRemainingDays) => Task.FromResult(0);
            public void ClearPassword() { }
            public void TryingTransparentAuthentication() => Shown.Add("transparent");
            public Task SetTechnicalError(LoginException loginException) { Shown.Add("technical " + loginException.ErrorType); return Task.FromResult(0); }
            public void SetBusinessError(LoginErrorType errorType) => Shown.Add("business " + errorType);
            public void SetMessage(string message) => Shown.Add("message " + message);
            public void SetMissingWebSsoIWAMappingError(LoginException loginException) => Shown.Add("iwa mapping");
        }

        private static NativeFormAuthenticator Authenticator(Screen screen, ToolbarUpdaterTests.Fake<IAuthenticationServiceClient> client,
            ToolbarUpdaterTests.Fake<IMISPublicServiceClient> mis = null, bool disableFallback = false, LoginType loginType = LoginType.Password)
        {
            var context = new ToolbarUpdaterTests.Fake<IToolbarContext>().Returns("DisableAuthFallback", disableFallback);
            return new NativeFormAuthenticator(client.Object, (mis ?? new ToolbarUpdaterTests.Fake<IMISPublicServiceClient>()).Object, context.Object,
                screen, Auth, new LoginSettings(LoginMode.Primary, loginType, "last.user"), new ToolbarUpdaterTests.Fake<ICommandLineArguments>().Object);
        }

        [Fact]
        public async Task Password_login_sends_the_entered_credentials_and_a_rejected_attempt_shows_its_error_reports_it_and_prompts_again()
        {
            var session = Session();
            var client = new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>().On("PerformBasicAuthentication", a =>
                ((NetworkCredential)a[0]).Password == "right"
                    ? Task.FromResult(session)
                    : TaskFromError(new LoginException("bad password", LoginErrorType.InvalidCredentials, "alice")));
            var mis = new ToolbarUpdaterTests.Fake<IMISPublicServiceClient>();
            var screen = new Screen();
            screen.Attempts.Enqueue(Entered("alice", "wrong"));
            screen.Attempts.Enqueue(Entered("alice", "right"));

            var result = await Authenticator(screen, client, mis).PerformAuthentication();

            Assert.Same(session, result);
            Assert.Equal(new[] { "prompt", "business InvalidCredentials", "handled", "prompt", "handled" }, screen.Shown);
            Assert.Equal(LoginScope.MainLogin, client.Args("PerformBasicAuthentication")[1][1]);
            var failed = Assert.Single(mis.Args("RegisterFailedLoginEvent"));
            Assert.Equal(new object[] { LoginType.Password, LoginResult.InvalidPassword, "alice" }, failed);
        }

        [Fact]
        public async Task A_connectivity_error_falls_back_to_direct_sign_in_unless_fallback_is_disabled_then_it_shows_as_technical()
        {
            var session = Session();
            ToolbarUpdaterTests.Fake<IAuthenticationServiceClient> Client() => new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>()
                .On("PerformBasicAuthentication", _ => TaskFromError(new LoginException("down", LoginErrorType.ConnectivityError, "alice")))
                .On("PerformBasicAuthenticationFallback", _ => Task.FromResult(session));

            var screen = new Screen();
            screen.Attempts.Enqueue(Entered("alice", "pw"));
            var client = Client();
            Assert.Same(session, await Authenticator(screen, client).PerformAuthentication());
            Assert.Single(client.Args("PerformBasicAuthenticationFallback"));

            var noFallbackScreen = new Screen();
            noFallbackScreen.Attempts.Enqueue(Entered("alice", "pw"));
            var noFallbackClient = Client();
            var pending = Authenticator(noFallbackScreen, noFallbackClient, disableFallback: true).PerformAuthentication();
            await WaitFor(() => noFallbackScreen.Shown.Count >= 4);
            Assert.False(pending.IsCompleted);
            Assert.Equal(new[] { "prompt", "technical ConnectivityError", "handled", "prompt" }, noFallbackScreen.Shown);
            Assert.Empty(noFallbackClient.Args("PerformBasicAuthenticationFallback"));
        }

        [Fact]
        public async Task Choosing_limited_mode_signs_in_without_the_server_as_the_typed_user()
        {
            var client = new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>();
            var screen = new Screen();
            screen.Attempts.Enqueue(new LoginAttemptResult(LoginAttemptResultType.LimitedModeSelected, new NetworkCredential("bob", (string)null)));

            var result = await Authenticator(screen, client).PerformAuthentication();

            Assert.Equal("bob", Assert.IsType<WebSSOLessSession>(result).UserLogin);
            Assert.Empty(client.Calls);
        }

        [Theory]
        [InlineData(WorkflowActionType.RegisterSecurityDevice, ForceWebLoginCommand.RegisterSecurityDevice, "last.user")]
        [InlineData(WorkflowActionType.QRCodeLogin, ForceWebLoginCommand.QRCodeLogin, "typed.user")]
        public async Task A_screen_action_while_prompting_ends_the_native_login_with_a_forced_web_login(WorkflowActionType action, ForceWebLoginCommand command, string user)
        {
            var screen = new Screen();
            var pending = Authenticator(screen, new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>()).PerformAuthentication();

            screen.Actions.OnNext(new WorkflowAction(action, "typed.user"));

            var forced = await Assert.ThrowsAsync<ForceWebLoginException>(() => pending);
            Assert.Equal(command, forced.Command);
            Assert.Equal(user, forced.UserName);
            Assert.NotNull(ForceWebLoginException.ForceWebLoginCommandMap[forced.Command]);
        }

        [Theory]
        [InlineData(WorkflowActionType.ChangeLoginType, ChangeLoginTypeReason.UserChoice)]
        [InlineData(WorkflowActionType.ResetPassword, ChangeLoginTypeReason.WebLoginRequest)]
        public async Task A_screen_action_while_prompting_ends_the_native_login_with_a_login_type_change(WorkflowActionType action, ChangeLoginTypeReason reason)
        {
            var screen = new Screen();
            var pending = Authenticator(screen, new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>()).PerformAuthentication();

            screen.Actions.OnNext(new WorkflowAction(action));

            Assert.Equal(reason, (await Assert.ThrowsAsync<ChangeLoginTypeException>(() => pending)).Reason);
        }

        [Fact]
        public void A_login_type_without_a_native_form_asks_for_another_login_type()
        {
            var factory = new LoginViewModelFactory(null, null, null, null, null, null, null, null, null, null, null);

            var change = Assert.Throws<ChangeLoginTypeException>(() => factory.Create(Auth, new LoginSettings(LoginMode.Primary, LoginType.Smartcard, "alice")));

            Assert.Equal(ChangeLoginTypeReason.UserChoice, change.Reason);
        }

        private static async Task WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
        }

        private static Task<ISession> TaskFromError(Exception error)
        {
            var source = new TaskCompletionSource<ISession>();
            source.SetException(error);
            return source.Task;
        }

        // --- the workflow that builds the native form's authenticator (its web form path loads WPF
        // types, so it is followed through the code) ---

        private sealed class Recorder
        {
            public readonly List<string> Steps = new List<string>();
        }

        private sealed class LimitedWorkflow : ILimitedLoginWorkflow
        {
            public Task<string> ShowError(LoginException exception) => throw new NotSupportedException();
            public bool IsLimitedModeApplicable(LoginErrorType? loginErrorType = null) => false;
        }

        private sealed class LimitedFactory : ILimitedLoginWorkflowFactory
        {
            private readonly Recorder _recorder;
            public LimitedWorkflow Last;
            public LimitedFactory(Recorder recorder) { _recorder = recorder; }
            public ILimitedLoginWorkflow Create(ISplashScreenWorkflow splashScreenWorkflow, AuthSettings authSettings, LoginMode loginMode)
            {
                _recorder.Steps.Add("limited workflow " + loginMode);
                return Last = new LimitedWorkflow();
            }
        }

        private sealed class ControllerFactory : IBasicLoginControllerFactory
        {
            private readonly Recorder _recorder;
            private readonly LimitedFactory _limited;
            public readonly Screen Controller = new Screen();
            public ControllerFactory(Recorder recorder, LimitedFactory limited) { _recorder = recorder; _limited = limited; }
            public IBasicLoginController Create(ISplashScreenWorkflow splashScreenWorkflow, ILimitedLoginWorkflow limitedLoginWorkflow,
                IPerformanceMonitor performanceMonitor, AuthSettings authSettings, LoginSettings loginSettings)
            {
                _recorder.Steps.Add("controller" + (ReferenceEquals(limitedLoginWorkflow, _limited.Last) ? " with that limited workflow" : "") + " for " + loginSettings.LoginType);
                return Controller;
            }
        }

        private sealed class AuthenticatorFactory : INativeFormAuthenticatorFactory, INativeFormAuthenticator
        {
            private readonly Recorder _recorder;
            private readonly ControllerFactory _controllers;
            public readonly ISession Session = SplashScreenLoginTests.Session();
            public AuthenticatorFactory(Recorder recorder, ControllerFactory controllers) { _recorder = recorder; _controllers = controllers; }
            public INativeFormAuthenticator Create(IBasicLoginController controller, AuthSettings authSettings, LoginSettings loginSettings)
            {
                _recorder.Steps.Add("authenticator" + (ReferenceEquals(controller, _controllers.Controller) ? " on that controller" : "")
                    + (loginSettings.PreviousLoginException != null ? " after " + loginSettings.PreviousLoginException.Message : ""));
                return this;
            }
            public Task<ISession> PerformAuthentication()
            {
                _recorder.Steps.Add("authenticate");
                return Task.FromResult(Session);
            }
        }

        private static (SplashScreenLoginWorkflow workflow, Recorder recorder, AuthenticatorFactory authenticators) Workflow()
        {
            var recorder = new Recorder();
            var limited = new LimitedFactory(recorder);
            var controllers = new ControllerFactory(recorder, limited);
            var authenticators = new AuthenticatorFactory(recorder, controllers);
            var workflow = new SplashScreenLoginWorkflow(null, null, () => null, controllers, authenticators, limited,
                new ToolbarUpdaterTests.Fake<IWinRegistryService>().Object, new PerfMonitor(), new ToolbarUpdaterTests.Fake<ISplashScreenWorkflow>().Object,
                new ToolbarUpdaterTests.Fake<BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider>().Object,
                new ToolbarUpdaterTests.Fake<IMISPublicServiceClient>().Object, LoginMode.Primary, Auth);
            return (workflow, recorder, authenticators);
        }

        [Fact]
        public async Task Native_form_login_builds_the_limited_workflow_then_the_screen_controller_then_the_authenticator_on_it()
        {
            var (workflow, recorder, authenticators) = Workflow();

            var session = await workflow.LoginByNativeForm("alice", LoginType.SecurId, new Exception("earlier failure"));

            Assert.Same(authenticators.Session, session);
            Assert.Equal(new[]
            {
                "limited workflow Primary",
                "controller with that limited workflow for SecurId",
                "authenticator on that controller after earlier failure",
                "authenticate"
            }, recorder.Steps);
        }
    }
}
