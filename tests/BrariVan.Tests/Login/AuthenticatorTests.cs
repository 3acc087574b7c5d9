/*
 * Resolves IAuthenticationService from a small Autofac container and runs Authenticate against a
 * scripted Workflow, then compares the Workflow's log of form attempts with the expected sequence.
 * SignIn builds a new container on every call, but _workflow, _context, _client and _linked live
 * for the whole test, so repeated SignIn calls add to one log and see configuration changes made
 * between them. Workflow writes each attempt as one space-joined line and throws a preset
 * exception once for a matching line, which is how a test injects a login-type change or a forced
 * web login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.Authentication;
using BrariVan.Tests.Foundation;
using Xunit;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;
using RequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.RequiredAuthenticationProvider;

namespace BrariVan.Tests.Login
{
    // 037's AuthenticationService with 093's authenticator factory and authenticator, joined as the
    // Toolbar's name-suffix scan joins them, over the sign-in rules of 078: the interactive sign-in
    // picks the form of the login type, and a request to change the login type (from the silent
    // sign-in or a form) leads to the next form. The screens (the login workflow) are the test's.
    public class AuthenticatorTests
    {
        private readonly ToolbarContext _context = new ToolbarContext();
        private readonly Workflow _workflow = new Workflow();
        private readonly ToolbarUpdaterTests.Fake<IAuthenticationServiceClient> _client = new ToolbarUpdaterTests.Fake<IAuthenticationServiceClient>();
        private readonly ToolbarUpdaterTests.Fake<ILinkedAccountAuthenticator> _linked = new ToolbarUpdaterTests.Fake<ILinkedAccountAuthenticator>();

        public AuthenticatorTests()
        {
            // The fourth argument starts false; one test later sets it true, and the same SecurId
            // sign-in then goes to the web page instead of the native form.
            _context.UpdateLocalConfiguration(new LocalConfiguration("1.0", false, null, false));
        }

        /// <summary>
        /// A null lastLoginType means there is no previous type; a non-null silentFailure both
        /// turns the transparent sign-in on and makes it fail.
        /// </summary>
        private async Task<ISession> SignIn(LoginType? lastLoginType, Exception silentFailure = null, string secondaryMsaLoginId = "")
        {
            var builder = new ContainerBuilder();
            // As ToolbarAutofacModule's scan registers *Service and *Factory types.
            builder.RegisterTypes(typeof(AuthenticationService), typeof(AuthenticatorFactory)).AsImplementedInterfaces();
            // The using aliases make these names refer to the DataAccess types.
            builder.RegisterType<RequiredAuthenticationProvider>().As<IRequiredAuthenticationProvider>();
            builder.RegisterInstance(_context).As<IToolbarContext>();
            builder.RegisterInstance(_client.Object);
            builder.RegisterInstance(_linked.Object);
            // Plain fakes; nothing in these tests sets their answers.
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IMISPublicServiceClient>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<ILoginAttemptListener>().Object);
            if (silentFailure != null)
            {
                // Built through TaskCompletionSource so the silent sign-in's failure arrives as a
                // faulted task, not as a synchronous throw.
                var failed = new TaskCompletionSource<ISession>();
                failed.SetException(silentFailure);
                _client.Returns("PerformTransparentAuthentication", failed.Task);
            }

            // The await sits inside the using, so the container is only disposed after
            // Authenticate has finished.
            using (var container = builder.Build())
            {
                // "carol" is the initial username, which is why it appears in every log line.
                var settings = new AuthSettings(LoginScope.MainLogin, RequiredAuthentication.Any, "carol", false, lastLoginType,
                    useTransparentAuthentication: silentFailure != null, secondaryMsaLoginId: secondaryMsaLoginId);
                return await container.Resolve<IAuthenticationService>().Authenticate(_workflow, settings);
            }
        }

        [Fact]
        public async Task Credentials_the_silent_sign_in_may_not_use_lead_to_the_password_form_telling_the_user_to_use_two_factors()
        {
            // The expected line shows the native Password form carrying the error type
            // MasAuthenticationRequired, which LoginByNativeForm takes from the LoginException it
            // is given.
            var session = await SignIn(LoginType.Password, new ChangeLoginTypeException(ChangeLoginTypeReason.MasBotCredentialsNotAllowed));

            Assert.Same(_workflow.Session, session);
            Assert.Equal(new[] { "native carol Password MasAuthenticationRequired" }, _workflow.Log);
        }

        [Fact]
        public async Task The_web_login_types_sign_in_on_the_web_page_the_others_on_their_form_unless_the_configuration_asks_for_the_web_page()
        {
            await SignIn(LoginType.AzureMFA);
            await SignIn(LoginType.SecurId);
            _context.UpdateLocalConfiguration(new LocalConfiguration("1.0", false, null, true));
            await SignIn(LoginType.SecurId);
            await SignIn(null);

            // Traced: AzureMFA goes to the web page, SecurId to its form, SecurId again to the web
            // page once the configuration flag is set, and no last type makes the user select,
            // after which the returned Digipass also goes to the web page as the flag is still
            // set.
            Assert.Equal(new[] { "web carol AzureMFA", "native carol SecurId", "web carol SecurId", "select Any", "web carol Digipass" }, _workflow.Log);
        }

        [Theory]
        [InlineData(ChangeLoginTypeReason.UserChoice)]
        [InlineData(ChangeLoginTypeReason.MsaUnavailable)]
        [InlineData(ChangeLoginTypeReason.DdsaUnavailable)]
        [InlineData(ChangeLoginTypeReason.SecureIdDecomission)]
        public async Task A_login_type_the_user_leaves_or_that_is_unavailable_makes_the_user_pick_another(ChangeLoginTypeReason reason)
        {
            // Registered before the sign-in, so the first web attempt throws; the log then shows
            // the select and Digipass on the native form, since here the configuration flag stays
            // false.
            _workflow.Fail("web carol AzureMFA", new ChangeLoginTypeException(reason));

            Assert.Same(_workflow.Session, await SignIn(LoginType.AzureMFA));

            Assert.Equal(new[] { "web carol AzureMFA", "select Any", "native carol Digipass" }, _workflow.Log);
        }

        [Fact]
        public async Task A_form_asking_for_the_web_page_gets_it_for_the_type_and_message_asked_and_a_forced_web_login_keeps_the_credentials()
        {
            // Asks for the web page with type OIDC and a message, which the next line of the log
            // carries as "web carol OIDC reset your password".
            _workflow.Fail("native carol Password", new ChangeLoginTypeException(ChangeLoginTypeReason.WebLoginRequest, LoginType.OIDC, "reset your password"));
            await SignIn(LoginType.Password);

            // Carries a command, a username and a password; the expected log shows the web attempt
            // as dave with the password and the command in lower case.
            _workflow.Fail("native carol SecurId", new ForceWebLoginException(ForceWebLoginCommand.QRCodeLogin, "dave", "secret"));
            await SignIn(LoginType.SecurId);

            Assert.Equal(new[]
            {
                "native carol Password", "web carol OIDC reset your password",
                "native carol SecurId", "web dave SecurId secret qrcodelogin",
            }, _workflow.Log);
        }

        [Fact]
        public async Task A_linked_account_sign_in_starts_on_the_microsoft_page_then_signs_the_linked_account_in_on_that_session()
        {
            var linked = new ToolbarUpdaterTests.Fake<ISession>().Object;
            // The linked-account authenticator answers with its own session, which the test
            // expects SignIn to return.
            _linked.Returns("Authenticate", Task.FromResult(linked));

            Assert.Same(linked, await SignIn(LoginType.Password, secondaryMsaLoginId: "carol.ops"));

            Assert.Equal(new[] { "web carol AzureMFA" }, _workflow.Log);
            // Only one linked sign-in is made; its third argument is not checked.
            var args = Assert.Single(_linked.Args("Authenticate"));
            Assert.Equal("carol.ops", args[0]);
            Assert.Same(_workflow.Session, args[1]);
            Assert.Equal(LoginScope.MainLogin, args[3]);
        }

        /// <summary>
        /// Scripted login screens: every attempt is logged and, unless a failure is set for it,
        /// returns the one Session.
        /// </summary>
        private sealed class Workflow : ILoginWorkflow
        {
            private readonly Dictionary<string, Exception> _failures = new Dictionary<string, Exception>();
            public readonly List<string> Log = new List<string>();
            public readonly ISession Session = new ToolbarUpdaterTests.Fake<ISession>().Object;

            /// <summary>
            /// Keyed by the exact log line of an attempt; later Fail calls for the same line
            /// replace the earlier one.
            /// </summary>
            public void Fail(string attempt, Exception error) => _failures[attempt] = error;

            public Task<LoginType> SelectLoginType(RequiredAuthentication requiredAuthentication)
            {
                Log.Add("select " + requiredAuthentication);
                return Task.FromResult(LoginType.Digipass);
            }

            public Task<ISession> LoginByWebForm(string initialUsername, LoginType loginType, string previousMessage = null, string password = null, string command = null)
            {
                return Attempt("web", initialUsername, loginType.ToString(), previousMessage, password, command);
            }

            public Task<ISession> LoginByNativeForm(string initialUsername, LoginType loginType, Exception previousLoginException = null, string message = null)
            {
                // Only a LoginException yields an error type; any other exception, or none, gives
                // null, which Attempt leaves out.
                var error = (previousLoginException as LoginException)?.ErrorType.ToString();
                return Attempt("native", initialUsername, loginType.ToString(), error, message);
            }

            private Task<ISession> Attempt(params string[] parts)
            {
                // Null parts are skipped so unused optional arguments leave no gaps, e.g. "web
                // carol AzureMFA".
                var attempt = string.Join(" ", parts.Where(part => part != null));
                Log.Add(attempt);
                if (_failures.TryGetValue(attempt, out var error))
                {
                    // Removed before throwing, so the same attempt made again succeeds.
                    _failures.Remove(attempt);
                    throw error;
                }

                return Task.FromResult(Session);
            }
        }
    }
}
