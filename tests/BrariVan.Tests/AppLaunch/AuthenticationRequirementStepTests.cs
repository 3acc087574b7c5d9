/*
 * Each test builds a fresh MeetAuthenticationRequirementsStep through Perform, around one shared
 * ToolbarContext, faked upgrade, inactivity, SAML-parser and feature-flag services, and a real
 * RequiredAuthenticationProvider. A test first sets the session with SignIn (or leaves none) and
 * any helper-toolbar state on the context, then primes the fakes. It then launches messages from
 * CreateMessage for an exe app with a chosen required level, web-SSO need and startup token kind.
 * Results are read from the StepResult, from the exceptions thrown, and from the calls the fakes
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Tests.Foundation;
using Xunit;
using RequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.RequiredAuthenticationProvider;

namespace BrariVan.Tests.AppLaunch
{
    // The launch step that checks the user's sign-in against the app's required authentication
    // (078's rules), asks for a stronger sign-in where it falls short or the app is pseudo-locked,
    // and refuses a SAML assertion that does not meet the app's need.
    public class AuthenticationRequirementStepTests
    {
        /// <summary>
        /// The same context serves every Perform call in a test, so the session and helper settings
        /// made before a launch are what the step sees.
        /// </summary>
        private readonly ToolbarContext _context = new ToolbarContext();
        /// <summary>
        /// Recorded UpgradeAuthentication calls build up across a test's launches; a test can make
        /// the call throw to stand for the user cancelling the prompt.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IUpgradeAuthenticationService> _upgrade = new ToolbarUpdaterTests.Fake<IUpgradeAuthenticationService>();
        private readonly ToolbarUpdaterTests.Fake<IAppInactivityService> _inactivity = new ToolbarUpdaterTests.Fake<IAppInactivityService>();
        private readonly ToolbarUpdaterTests.Fake<ISamlAssertionParser> _saml = new ToolbarUpdaterTests.Fake<ISamlAssertionParser>();
        private readonly ToolbarUpdaterTests.Fake<IPersonalFeatureFlagManager> _flags = new ToolbarUpdaterTests.Fake<IPersonalFeatureFlagManager>();

        private Task<StepResult> Perform(ILaunchMessage message, CancellationToken token = default)
        {
            // The faked launching state's WaitFor calls the function it is given and returns that
            // task, so the work the step waits on really runs inside Perform.
            var state = new ToolbarUpdaterTests.Fake<IAppLaunchingState>().On("WaitFor", args => ((Func<Task>)args[0])());
            // Only the step is new on each call; the fakes and context carry over, so later
            // launches in one test see earlier settings and earlier recorded calls.
            var step = new MeetAuthenticationRequirementsStep(_context, _upgrade.Object, _inactivity.Object, new RequiredAuthenticationProvider(), _saml.Object, _flags.Object);
            return step.Perform(message, state.Object, SplashScreenProgressTracker.NoOpSplashScreenProgressTracker, token);
        }

        private void SignIn(LoginType loginType, string saml = null)
        {
            // When saml is null, the session's SamlAssertion is null too; otherwise the text is
            // held as a secure string.
            _context.LoggedIn(new ToolbarUpdaterTests.Fake<ISession>()
                .Returns("LoginType", loginType).Returns("UserLogin", "carol")
                .Returns("SamlAssertion", saml?.ToSecureString()).Object);
        }

        /// <summary>
        /// Assert.Single fails unless exactly one upgrade was asked for in the test, and element 1
        /// of that call's arguments is the reason.
        /// </summary>
        private AuthenticationReason UpgradeReason => (AuthenticationReason)Assert.Single(_upgrade.Args("UpgradeAuthentication"))[1];

        [Fact]
        public async Task A_sign_in_below_the_app_requirement_is_upgraded_and_cancelling_the_upgrade_cancels_the_launch()
        {
            SignIn(LoginType.Password);

            // Password falls short of TwoFA, so the step asks for an upgrade, and the launch still
            // succeeds once that call returns.
            Assert.True((await Perform(CreateMessage(RequiredAuthentication.TwoFA))).Success);
            Assert.Equal(AuthenticationReason.UpgradeAuthenticationLevel, UpgradeReason);

            // A cancelled upgrade does not escape as an exception; the step turns it into a failed
            // result that names the level the app required.
            _upgrade.On("UpgradeAuthentication", _ => throw new OperationCanceledException());
            var cancelled = await Perform(CreateMessage(RequiredAuthentication.TwoFA));
            Assert.False(cancelled.Success);
            Assert.Contains("TwoFA authentication", cancelled.FailureReason);
        }

        [Fact]
        public async Task A_pseudo_locked_app_asks_to_sign_in_again_even_when_the_sign_in_suffices()
        {
            SignIn(LoginType.SecurId);
            // SecurId already meets TwoFA, so the pseudo-lock alone makes the step call for a
            // sign-in, as the reason shows.
            _inactivity.Returns("IsPseudoLocked", true);

            Assert.True((await Perform(CreateMessage(RequiredAuthentication.TwoFA))).Success);

            Assert.Equal(AuthenticationReason.StartPseudoLockedApp, UpgradeReason);
        }

        [Fact]
        public async Task Without_a_session_only_an_app_for_any_sign_in_that_runs_without_web_sso_starts()
        {
            // With no SignIn there is no session, and only an Any app that may run without web SSO
            // starts. Dropping either condition makes the step throw InvalidOperationException
            // instead of prompting, as the empty call list confirms.
            Assert.True((await Perform(CreateMessage(RequiredAuthentication.Any, canRunWithoutWebSso: true))).Success);

            await Assert.ThrowsAsync<InvalidOperationException>(() => Perform(CreateMessage(RequiredAuthentication.Any)));
            await Assert.ThrowsAsync<InvalidOperationException>(() => Perform(CreateMessage(RequiredAuthentication.TwoFA, canRunWithoutWebSso: true)));
            Assert.Empty(_upgrade.Calls);
        }

        [Fact]
        public async Task A_helper_toolbar_takes_its_parent_two_factor_sign_in_for_the_app_requirement()
        {
            SignIn(LoginType.Password);
            // As a helper toolbar, the step judges the app by the parent's AzureMFA sign-in rather
            // than this session's Password, so TwoFA is met without an upgrade.
            _context.SetIsNgLiteInstance(true);
            _context.SetParentLoginType(LoginType.AzureMFA);

            Assert.True((await Perform(CreateMessage(RequiredAuthentication.TwoFA))).Success);

            Assert.Empty(_upgrade.Calls);
        }

        [Fact]
        public async Task A_two_factor_app_needing_saml_refuses_a_missing_or_one_factor_or_other_user_assertion()
        {
            SignIn(LoginType.SecurId);
            // SecurId meets TwoFA, but a session holding no assertion is refused for an app that
            // needs SAML.
            await Assert.ThrowsAsync<AppLaunchFailWithRecommendationException>(() => Perform(CreateMessage(RequiredAuthentication.TwoFA, needsSaml: true)));

            SignIn(LoginType.SecurId, "<saml/>");
            // The parsed token, not the assertion text, decides the check; a Password token counts
            // as one factor.
            _saml.Returns("Parse", Token("carol", SamlAuthenticationType.Password));
            var oneFactor = await Assert.ThrowsAsync<AppLaunchFailWithRecommendationException>(() => Perform(CreateMessage(RequiredAuthentication.TwoFA, needsSaml: true)));
            Assert.Contains("was 1FA (Password) for 'carol'", oneFactor.Message);
            // A one-factor app takes it.
            Assert.True((await Perform(CreateMessage(RequiredAuthentication.Any, needsSaml: true))).Success);

            // A two-factor token for another user is still refused.
            _saml.Returns("Parse", Token("dave", SamlAuthenticationType.TimeSyncToken));
            await Assert.ThrowsAsync<AppLaunchFailWithRecommendationException>(() => Perform(CreateMessage(RequiredAuthentication.TwoFA, needsSaml: true)));

            // The login match ignores case, so CAROL passes for the session user carol.
            _saml.Returns("Parse", Token("CAROL", SamlAuthenticationType.TimeSyncToken));
            Assert.True((await Perform(CreateMessage(RequiredAuthentication.TwoFA, needsSaml: true))).Success);
            // Parse receives one argument, the session's assertion turned back into the plain
            // string; index 3 is the fourth recorded Parse call.
            Assert.Equal(new object[] { "<saml/>" }, _saml.Args("Parse")[3]);
        }

        [Fact]
        public async Task A_helper_toolbar_with_the_suppress_flag_skips_only_the_two_factor_check_of_the_assertion()
        {
            SignIn(LoginType.SecurId, "<saml/>");
            _context.SetIsNgLiteInstance(true);
            // The flag answers true only for the suppress key. With it, a helper toolbar takes a
            // one-factor token for the right user, but dave's token still fails the user check.
            _flags.On("GetFlagValue", args => (string)args[0] == "toolbar.secondary.suppress.twofa");

            _saml.Returns("Parse", Token("carol", SamlAuthenticationType.Password));
            Assert.True((await Perform(CreateMessage(RequiredAuthentication.TwoFA, needsSaml: true))).Success);

            _saml.Returns("Parse", Token("dave", SamlAuthenticationType.Password));
            await Assert.ThrowsAsync<AppLaunchFailWithRecommendationException>(() => Perform(CreateMessage(RequiredAuthentication.TwoFA, needsSaml: true)));
        }

        private static SamlAssertionToken Token(string login, SamlAuthenticationType type)
        {
            // Between tests only the login and authentication type change; the times run from now
            // to an hour ahead.
            return new SamlAssertionToken(null, login, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), null, null, type, "websso");
        }

        private static ILaunchMessage CreateMessage(RequiredAuthentication requiredAuthentication, bool canRunWithoutWebSso = false, bool needsSaml = false)
        {
            // The app's details set the required level and web-SSO need, and the startup token
            // kind is SamlAssertion only when needsSaml is true.
            var app = LaunchServicesTests.CreateApp<ExeApp>(AppType.Exe, "Notes", "/opt/notes/notes.exe", details =>
            {
                details.RequiredAuthentication = requiredAuthentication;
                details.CanRunWithoutWebSso = canRunWithoutWebSso;
                details.StartupTokenDetails = new StartupTokenDetails(needsSaml ? StartupTokenKind.SamlAssertion : StartupTokenKind.None);
            });
            // The app is wrapped in an exe launch message, with MyApps as the referrer.
            return new ExeAppLaunchMessageFactory().Create(app, new LaunchParameters(LaunchReferrer.MyApps));
        }
    }
}
