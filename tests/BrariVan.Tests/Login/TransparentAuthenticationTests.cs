/*
 * Checks how AuthenticationService combines its two sign-ins. Each Setup programs the fake sign-in
 * client's transparent calls to succeed or fault, and its fake interactive authenticator always
 * yields one known session. Authenticate then runs the service, and the tests inspect which fakes
 * were called and with what. The interactive authenticator's first argument is the reason the
 * silent attempt did not settle things, so PassedReason is how a test reads what the service
 * forwarded. Setup keeps its fakes across calls, so their recorded calls add up; the third test
 * therefore uses one Setup per scenario.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Model.Authentication;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.Login
{
    // 037's AuthenticationService: the silent (transparent) sign-in first, then the interactive
    // authenticator told why the silent one failed. The sign-in client is a stand-in.
    public class TransparentAuthenticationTests
    {
        /// <summary>
        /// Holds the fakes one scenario shares. Authenticate builds a new AuthenticationService on
        /// every call, but always over these same fakes.
        /// </summary>
        private sealed class Setup
        {
            public readonly ToolbarUpdaterTests.Fake<IAuthenticationServiceClient> Client = new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>();
            public readonly ToolbarUpdaterTests.Fake<IMISPublicServiceClient> Mis = new ToolbarUpdaterTests.Fake<IMISPublicServiceClient>();
            public readonly ToolbarUpdaterTests.Fake<ILoginAttemptListener> Listener = new ToolbarUpdaterTests.Fake<ILoginAttemptListener>();
            public readonly ToolbarUpdaterTests.Fake<IAuthenticator> Interactive = new ToolbarUpdaterTests.Fake<IAuthenticator>();
            public readonly ISession InteractiveSession = new ToolbarUpdaterTests.Fake<ISession>().Object;

            public Setup()
            {
                // Every interactive sign-in resolves to InteractiveSession, so a test can tell by
                // reference identity that the result came from the interactive path.
                Interactive.Returns("PerformAuthentication", Task.FromResult(InteractiveSession));
            }

            public Task<ISession> Authenticate(bool transparent = true, bool keepLastUser = false)
            {
                // The factory's Create hands back the shared interactive fake, so whatever
                // authenticator the service asks for is the one whose calls are inspected
                // afterwards.
                var factory = new ToolbarUpdaterTests.Fake<IAuthenticatorFactory>().Returns("Create", Interactive.Object);
                var service = new AuthenticationService(Client.Object, Mis.Object, factory.Object, Listener.Object);
                // The first argument is null, and scope, required authentication, user and
                // password login type are fixed; only keepLastUser and transparent vary between
                // tests.
                return service.Authenticate(null, new AuthSettings(LoginScope.MainLogin,
                    BrariVan.Toolbar.DataAccess.MyAppsService.RequiredAuthentication.Any, "carol", keepLastUser, LoginType.Password, transparent));
            }

            /// <summary>
            /// Assert.Single fails unless the interactive authenticator ran exactly once. Its first
            /// argument is the forwarded reason, or null when the silent attempt never ran.
            /// </summary>
            public Exception PassedReason => (Exception)Assert.Single(Interactive.Args("PerformAuthentication"))[0];
        }

        /// <summary>
        /// Returns a task that is already faulted, so awaiting it rethrows error itself rather than
        /// failing while the fake is being programmed.
        /// </summary>
        private static Task<ISession> Failing(Exception error)
        {
            var source = new TaskCompletionSource<ISession>();
            source.SetException(error);
            return source.Task;
        }

        [Fact]
        public async Task A_silent_sign_in_ends_authentication_and_keep_last_user_signs_in_as_that_user()
        {
            var setup = new Setup();
            var silent = new ToolbarUpdaterTests.Fake<ISession>().Object;
            setup.Client.Returns("PerformTransparentAuthentication", Task.FromResult(silent))
                        .Returns("PerformTransparentAuthenticationAs", Task.FromResult(silent));

            Assert.Same(silent, await setup.Authenticate());
            // With keepLastUser the service calls the As variant with the configured user name, as
            // the recorded call string checked next shows. Either way the silent session is the
            // result.
            Assert.Same(silent, await setup.Authenticate(keepLastUser: true));

            Assert.Equal(new[] { "PerformTransparentAuthentication", "PerformTransparentAuthenticationAs carol" }, setup.Client.Calls);
            // The interactive authenticator was never asked to sign in, so a successful silent
            // sign-in ends the process.
            Assert.Empty(setup.Interactive.Calls);
        }

        [Fact]
        public async Task A_failed_silent_sign_in_is_reported_and_the_interactive_sign_in_gets_it_as_a_transparent_failure()
        {
            var setup = new Setup();
            // The error carries a connectivity type and its own user name, which lets the
            // assertions below tell what the service rewraps and what it keeps.
            var original = new LoginException("no route", LoginErrorType.ConnectivityError, "dave");
            setup.Client.Returns("PerformTransparentAuthentication", Failing(original));

            Assert.Same(setup.InteractiveSession, await setup.Authenticate());

            var reason = Assert.IsType<LoginException>(setup.PassedReason);
            // The forwarded reason is a new LoginException typed as an integrated Windows
            // authentication error, and it holds the original as its inner exception.
            Assert.Equal(LoginErrorType.IntegratedWindowsAuthenticationError, reason.ErrorType);
            Assert.Same(original, reason.InnerException);
            // The user name comes from the failed exception, not from the settings. Both the
            // listener and the failed-login event get the exception's user.
            Assert.Equal(new object[] { "dave" }, Assert.Single(setup.Listener.Args("OnLoginAttempt")));
            Assert.Equal(new object[] { LoginType.IntegratedWindowsAuthentication, LoginResult.AuthenticationFailure, "dave" },
                Assert.Single(setup.Mis.Args("RegisterFailedLoginEvent")));
        }

        [Fact]
        public async Task Transparent_failures_and_login_type_changes_pass_on_unchanged_and_a_disabled_silent_sign_in_passes_nothing()
        {
            // A NotAuthenticatedUser failure is forwarded as the very same object, not wrapped as
            // in the previous test.
            var transparentFailure = new LoginException("another user", LoginErrorType.NotAuthenticatedUser, "erin");
            var setup = new Setup();
            setup.Client.Returns("PerformTransparentAuthentication", Failing(transparentFailure));
            await setup.Authenticate();
            Assert.Same(transparentFailure, setup.PassedReason);

            // A login type change is also forwarded unchanged, and unlike a connectivity failure
            // it leaves no call at all on the analytics client.
            var change = new ChangeLoginTypeException(ChangeLoginTypeReason.UserChoice);
            var changing = new Setup();
            changing.Client.Returns("PerformTransparentAuthentication", Failing(change));
            await changing.Authenticate();
            Assert.Same(change, changing.PassedReason);
            Assert.Empty(changing.Mis.Calls);

            var disabled = new Setup();
            // With transparent false the client is never called, and the interactive authenticator
            // gets a null reason.
            await disabled.Authenticate(transparent: false);
            Assert.Null(disabled.PassedReason);
            Assert.Empty(disabled.Client.Calls);
        }
    }
}
