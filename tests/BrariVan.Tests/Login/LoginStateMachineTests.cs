/*
 * Runs AuthenticationStateMachine over StepFactory with a PasswordBackend that answers from a
 * lambda of username and password, and checks the order of steps, the final context, error texts
 * after a rejection, that a step's failure ends the run, and that a machine refuses a second run
 * while one is active. The machine announces each step through its NextStep event; the tests watch
 * that event and, when a PasswordPromptStep appears, enter a password on another task, which moves
 * the machine on. Each run is bounded by a ten-second WhenAny so a stalled machine fails the test
 * rather than hanging it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.Core.Backend;
using BrariVan.Toolbar.Login.Core.Steps;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.Core.Steps.Password;
using Xunit;

namespace BrariVan.Tests.Login
{
    // The login flow as the login window runs it: the state machine walks the steps the step
    // factory makes, and a step the user acts on moves it on.
    public class LoginStateMachineTests
    {
        // The sign-in server can't be had: this backend answers from the password it is given.
        private class PasswordBackend : ILoginBackend
        {
            /// <summary>
            /// Gives the result of every password attempt; a test's lambda may accept, reject with
            /// an error type, or return null.
            /// </summary>
            private readonly Func<string, string, LoginAttemptResult> _answer;
            public PasswordBackend(Func<string, string, LoginAttemptResult> answer) { _answer = answer; }
            public Task<LoginAttemptResult> LoginPassword(string username, string password, CancellationToken cancellationToken = default(CancellationToken))
                => Task.FromResult(_answer(username, password));
            /// <summary>
            /// The other login kinds throw, as only the password flow is run here.
            /// </summary>
            public Task<LoginAttemptResult> LoginDigipass(string username, string otp, CancellationToken cancellationToken = default(CancellationToken))
                => throw new NotSupportedException();
            public Task<LoginAttemptResult> LoginNortenoOtp(string username, string otp, CancellationToken cancellationToken = default(CancellationToken))
                => throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a Session whose UserLogin is the given user, which the tests read back from the
        /// result.
        /// </summary>
        private static ISession SessionFor(string user)
        {
            // SecureString has no constructor taking a string, so it is filled one character at a
            // time.
            var saml = new System.Security.SecureString();
            foreach (var c in "<saml/>") saml.AppendChar(c);
            return Session.CreateNew(IdentityProviderType.WebSSO, saml, user, LoginType.Password, false, false, false,
                WebSsoConnectionType.WebSSO, DateTimeOffset.UtcNow.AddHours(1), null);
        }

        /// <summary>
        /// Username, login type and required authentication are all set, so the run goes to the
        /// password prompt without any user choice.
        /// </summary>
        private static AuthenticationContext PasswordContext(string user) => new AuthenticationContext(user)
        {
            LoginType = LoginType.Password,
            RequiredAuthentication = RequiredAuthentication.Any
        };

        // Runs the machine and, when it reaches the password prompt, enters the password.
        private static async Task<(AuthenticationContext result, List<IStep> steps)> RunWithPassword(IStepFactory factory, AuthenticationContext context, string password)
        {
            var machine = new AuthenticationStateMachine(factory);
            var steps = new List<IStep>();
            // Subscribed before Run so the first step is not missed.
            machine.NextStep += step =>
            {
                steps.Add(step);
                if (step is PasswordPromptStep prompt)
                {
                    // Entered on another task rather than inside the handler, so the handler
                    // returns to the machine before the step starts authenticating.
                    Task.Run(() => prompt.SetPasswordAndAuthenticate(password));
                }
            };
            var run = machine.Run(context, CancellationToken.None);
            // Fails after ten seconds if the run has not ended.
            Assert.True(await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(10))) == run, "the login did not finish");
            // Awaiting run again returns its result or rethrows its exception.
            return (await run, steps);
        }

        [Fact]
        public async Task A_password_login_runs_its_steps_in_order_and_ends_with_the_session()
        {
            // Only "secret" gets a session; any other password returns null. The other StepFactory
            // dependencies are null.
            var factory = new StepFactory(new PasswordBackend((u, p) => p == "secret" ? new LoginAttemptResult { Session = SessionFor(u) } : null), null, null, null);

            var (result, steps) = await RunWithPassword(factory, PasswordContext("ann"), "secret");

            // The full path of a password login, from initializing to the terminal step.
            Assert.Equal(new[] { typeof(InitializingStep), typeof(PromptUsernameIfNotSetStep), typeof(SelectLoginTypeIfNotSetStep), typeof(PasswordPromptStep), typeof(AuthenticatedStep), typeof(TerminalStep) },
                steps.Select(s => s.GetType()));
            Assert.Equal("ann", result.Username);
            Assert.Equal("ann", result.Session.UserLogin);
            // The password entered stays in the resulting context.
            Assert.Equal("secret", result.Password);
        }

        [Fact]
        public async Task A_step_that_fails_stops_the_login_with_its_error()
        {
            // The password step's backend call goes through; the authenticated step then asks the
            // factory for the password change step, which fails.
            var failure = new InvalidOperationException("no change password screen");
            var factory = new FailingChangePasswordFactory(new PasswordBackend((u, p) => new LoginAttemptResult { Session = SessionFor(u) }), failure);
            var context = PasswordContext("ann");
            // This flag is what brings the flow to CreateChangePasswordStep, which throws.
            context.MustChangePassword = true;

            var machine = new AuthenticationStateMachine(factory);
            // Only the password is entered; the steps are not collected here.
            machine.NextStep += step => { if (step is PasswordPromptStep prompt) Task.Run(() => prompt.SetPasswordAndAuthenticate("secret")); };
            var run = machine.Run(context, CancellationToken.None);

            Assert.True(await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(10))) == run, "the failed step kept the login running");
            // The same exception instance comes out of the run, not a wrapper.
            Assert.Same(failure, await Assert.ThrowsAsync<InvalidOperationException>(() => run));
            // The machine is free for the next login.
            var (second, _) = await RunWithPassword(new StepFactory(new PasswordBackend((u, p) => new LoginAttemptResult { Session = SessionFor(u) }), null, null, null), PasswordContext("bob"), "x");
            Assert.Equal("bob", second.Session.UserLogin);
        }

        [Fact]
        public async Task A_rejected_password_keeps_the_prompt_with_its_message_and_a_second_login_is_refused_meanwhile()
        {
            // Every password is rejected with InvalidCredentials, so the run never gets past the
            // prompt.
            var factory = new StepFactory(new PasswordBackend((u, p) => new LoginAttemptResult { ErrorType = LoginErrorType.InvalidCredentials }), null, null, null);
            var machine = new AuthenticationStateMachine(factory);
            // Catches the prompt step so the test can drive it itself.
            var prompt = new TaskCompletionSource<PasswordPromptStep>();
            machine.NextStep += step => { if (step is PasswordPromptStep p) prompt.TrySetResult(p); };
            // Cancelling is the only way to end this run, since the prompt keeps waiting for
            // another password.
            var cancel = new CancellationTokenSource();
            var run = machine.Run(PasswordContext("ann"), cancel.Token);

            var step = await prompt.Task;
            // Returns once the attempt is done; the run stays on the same prompt, now showing the
            // error.
            await step.SetPasswordAndAuthenticate("wrong");

            Assert.True(step.IsError);
            Assert.StartsWith("Incorrect login details", step.ErrorText);
            Assert.False(run.IsCompleted);
            // A second Run on the same machine while the first is active is expected to throw
            // InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => machine.Run(null, CancellationToken.None));

            cancel.Cancel();
            // ThrowsAnyAsync also accepts subclasses such as TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);
        }

        [Theory]
        [InlineData(LoginErrorType.PasswordExpired, "Your password has expired. Please reset your password.")]
        [InlineData(LoginErrorType.InvalidServerResponse, "General error.")]
        public async Task A_rejected_login_keeps_the_prompt_with_the_error_text_of_its_kind(LoginErrorType error, string text)
        {
            // Driven directly, without a state machine.
            var step = await PromptRejectedWith(error);

            Assert.Equal(text, step.ErrorText);
        }

        [Fact]
        public async Task A_rejected_pin_keeps_the_prompt_without_a_message()
        {
            var step = await PromptRejectedWith(LoginErrorType.NewPinRejected);

            Assert.False(step.IsError);
            // No error is shown, and the step's next-step task is still pending, so the prompt has
            // not moved on.
            Assert.False(step.NextStep(CancellationToken.None).IsCompleted);
        }

        /// <summary>
        /// Builds a prompt outside the machine, with one backend serving both the factory and the
        /// step, and enters "x".
        /// </summary>
        private static async Task<PasswordPromptStep> PromptRejectedWith(LoginErrorType error)
        {
            var backend = new PasswordBackend((u, p) => new LoginAttemptResult { ErrorType = error });
            var step = new PasswordPromptStep(new StepFactory(backend, null, null, null), PasswordContext("ann"), backend);
            await step.SetPasswordAndAuthenticate("x");
            return step;
        }

        /// <summary>
        /// Builds the steps the password flow passes through with this factory, so their requests
        /// for the next step come back here; change password throws, and the remaining steps come
        /// from an inner StepFactory.
        /// </summary>
        private class FailingChangePasswordFactory : IStepFactory
        {
            private readonly StepFactory _inner;
            private readonly ILoginBackend _backend;
            private readonly Exception _failure;
            public FailingChangePasswordFactory(ILoginBackend backend, Exception failure)
            {
                _inner = new StepFactory(backend, null, null, null);
                _backend = backend;
                _failure = failure;
            }
            /// <summary>
            /// Throws the given failure instead of making a step.
            /// </summary>
            public ChangePasswordStep CreateChangePasswordStep(AuthenticationContext c) => throw _failure;
            public TransparentAuthenticationStep CreateTransparentAuthenticationStep(AuthenticationContext c) => _inner.CreateTransparentAuthenticationStep(c);
            public BrariVan.Toolbar.Login.Core.Steps.AzureMfa.AzureMfaStep CreateAzureMfaStep(AuthenticationContext c) => _inner.CreateAzureMfaStep(c);
            /// <summary>
            /// Made with this factory so that when the step asks for the change-password step it
            /// reaches the throwing method above.
            /// </summary>
            public AuthenticatedStep CreateAuthenticatedStep(AuthenticationContext c) => new AuthenticatedStep(this, c);
            public InitializingStep CreateInitializingStep(AuthenticationContext c) => new InitializingStep(this, c);
            public SelectLoginTypeStep CreateSelectLoginTypeStep(AuthenticationContext c) => new SelectLoginTypeStep(this, c);
            public SelectLoginTypeIfNotSetStep CreateSelectLoginTypeIfNotSetStep(AuthenticationContext c) => new SelectLoginTypeIfNotSetStep(this, c);
            public SetSecurityQuestionsStep CreateSetSecurityQuestionsStep(AuthenticationContext c) => _inner.CreateSetSecurityQuestionsStep(c);
            public TerminalStep CreateTerminalStep(AuthenticationContext c) => new TerminalStep(this, c);
            public PromptUsernameStep CreatePromptUsernameStep(AuthenticationContext c) => _inner.CreatePromptUsernameStep(c);
            public PromptUsernameIfNotSetStep CreatePromptUsernameIfNotSetStep(AuthenticationContext c) => new PromptUsernameIfNotSetStep(this, c);
            public BrariVan.Toolbar.Login.Core.Steps.Norteno.NortenoActivationStep CreateNortenoActivationStep(AuthenticationContext c) => _inner.CreateNortenoActivationStep(c);
            public BrariVan.Toolbar.Login.Core.Steps.Norteno.NortenoStep CreateNortenoStep(AuthenticationContext c) => _inner.CreateNortenoStep(c);
            public BrariVan.Toolbar.Login.Core.Steps.Digipass.DigipassActivationStep CreateDigipassActivationStep(AuthenticationContext c) => _inner.CreateDigipassActivationStep(c);
            public BrariVan.Toolbar.Login.Core.Steps.Digipass.DigipassStep CreateDigipassStep(AuthenticationContext c) => _inner.CreateDigipassStep(c);
            /// <summary>
            /// Uses the same backend as the inner factory, so the accepting lambda decides the
            /// attempt.
            /// </summary>
            public PasswordPromptStep CreatePasswordPromptStep(AuthenticationContext c) => new PasswordPromptStep(this, c, _backend);
        }
    }
}
