namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System;
	using System.Security;
	using System.Threading;
	using System.Threading.Tasks;

	using BrariVan.Toolbar.Applications.Contracts;
	using BrariVan.Toolbar.Applications.Contracts.MyApps;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
	using BrariVan.Toolbar.Applications.Contracts.Magneto;
	using BrariVan.Toolbar.Foundation.Model.Authentication;
	using BrariVan.Toolbar.Foundation.Model.RunningApplication;
	using BrariVan.Toolbar.Foundation.Model.UserInactivity;
	using BrariVan.Toolbar.Foundation.Security;
	using BrariVan.Toolbar.Foundation.ToolbarContext;
	using BrariVan.Toolbar.DataAccess.AuthenticationService;
	using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;
	using BrariVan.Toolbar.DataAccess.MyAppsService;
	using BrariVan.Toolbar.DataAccess.FeatureFlags;

	using global::Common.Logging;

	/// <summary>
	/// Checks that the user authentication meets the app requirements and initiates authentication upgrade when it does not
	/// </summary>
	internal class MeetAuthenticationRequirementsStep : IMeetAuthenticationRequirementsStep
	{
		private static readonly ILog Log = LogManager.GetLogger<MeetAuthenticationRequirementsStep>();

		private readonly IToolbarContext _toolbarContext;
		private readonly IUpgradeAuthenticationService _upgradeAuthenticationService;
		private readonly IAppInactivityService _appInactivityService;
		private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
		private readonly ISamlAssertionParser _samlAssertionParser;
		private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;

		public MeetAuthenticationRequirementsStep(
			IToolbarContext toolbarContext,
			IUpgradeAuthenticationService upgradeAuthenticationService,
			IAppInactivityService appInactivityService,
			IRequiredAuthenticationProvider requiredAuthenticationProvider,
			ISamlAssertionParser samlAssertionParser,
			IPersonalFeatureFlagManager personalFeatureFlagManager
			)
		{
			_toolbarContext = toolbarContext;
			_upgradeAuthenticationService = upgradeAuthenticationService;
			_appInactivityService = appInactivityService;
			_requiredAuthenticationProvider = requiredAuthenticationProvider;
			_samlAssertionParser = samlAssertionParser;
			_personalFeatureFlagManager = personalFeatureFlagManager;
		}

		public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
		{
			progressTracker.Report(ProgressStatus.CheckingAppAuthentication);

			var appRequired2FA = launchMessage.Launchable.RequiredAuthentication;
			// Only an app that any (Windows) authentication satisfies and that can run without web
			// SSO may start with no toolbar session; every other path below needs a non-null session.
			var couldBeLaunchedWithoutToolbarSession = launchMessage.CanRunWithoutWebSso && appRequired2FA == RequiredAuthentication.Any;

			ISession session = _toolbarContext.Session;
			if (session == null && !couldBeLaunchedWithoutToolbarSession)
			{
				throw new InvalidOperationException("Toolbar has no active authentication session, cannot start " + launchMessage.Title);
			}

			// In an NgLite instance the parent's login type counts: if it would satisfy TwoFA,
			// the app's requirement is treated as met whatever it is. (LoginType has
			// no trusted-location member, so no session type of its own passes an NgLite instance.)
			bool matchRuntimes2faWhenNgLite = _toolbarContext.IsNgLiteInstance &&
											 _requiredAuthenticationProvider.Matches(RequiredAuthentication.TwoFA,
											  _toolbarContext.ParentLoginType.GetValueOrDefault());

			// Evaluation order matters: session.LoginType is only reached when the first two terms
			// are false, which the null-session check above guarantees can only happen with a
			// session present.
			bool matchesAuthentication = couldBeLaunchedWithoutToolbarSession || 
				matchRuntimes2faWhenNgLite || 
				_requiredAuthenticationProvider.Matches(appRequired2FA, session.LoginType);

			bool appPseudoLocked = _appInactivityService.IsPseudoLocked(launchMessage.Launchable);

			Log.Debug($"'{launchMessage.Launchable.AppKey}' {nameof(couldBeLaunchedWithoutToolbarSession)}={couldBeLaunchedWithoutToolbarSession}, {nameof(matchesAuthentication)}={matchesAuthentication}, pseudoLocked={appPseudoLocked}");

			// Upgrade runs when authentication is insufficient or the app is pseudo-locked, so a
			// locked app re-authenticates even if the login type already matches.
			if (!(matchesAuthentication && !appPseudoLocked))
			{
				try
				{
					await UpgradeAuthentication(launchMessage, appLaunchingState, progressTracker, cancellationToken, matchesAuthentication);

					// The upgrade may return normally after cancellation, so the token is checked
					// again rather than relying on an exception.
					if (cancellationToken.IsCancellationRequested)
					{
						return StepResult.Cancelled($"Launch of application {launchMessage.AppKey} has been cancelled");
					}
				}
				catch (OperationCanceledException)
				{
					return StepResult.Cancelled($"User canceled {appRequired2FA} authentication required to run app {launchMessage.AppKey}");
				}
			}

			// Runs only after authentication is met or upgraded, so the SAML read here reflects
			// the upgraded session.
			CheckSamlCorrectness(launchMessage);

			return StepResult.Successful();
		}

		private async Task UpgradeAuthentication(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken, bool matchesAuthentication)
		{
			// matchesAuthentication true here means only the pseudo-lock triggered the upgrade.
			var reason = matchesAuthentication
				? AuthenticationReason.StartPseudoLockedApp
				: AuthenticationReason.UpgradeAuthenticationLevel;

			// Time spent waiting for the user is taken out of the launch performance measurement.
			using (launchMessage.PerformanceMonitor.ExtractWaiting())
			{
				Func<Task> action = () =>
					_upgradeAuthenticationService.UpgradeAuthentication(cancellationToken, reason, progressTracker,
						new[] { launchMessage.Launchable });

				await appLaunchingState.WaitFor(action);
			}
		}

		/// <summary>
		/// Verify whether SAML assertion was set and matches the requirements if launchable needs it
		/// Otherwise SAML would fail server-side and the SP would fallback to 1FA that the user might be not aware about
		/// 
		/// If no correct SAML present, we gotta throw right away to prevent fallback
		/// </summary>
		private void CheckSamlCorrectness(ILaunchMessage launchMessage)
		{
			// App required the CIDP type (it is Needs SAML 2FA, but required 1FA)
			// I.E. it is quite possible to have valid CIDP SAML (1FA) but the token is marked as 2FA (SAML), causing authentication problems (PAY-280300)
			// Both SAML and CIDP are provided to the applications anyway, so we have to check up against the type and log warn, if they do not match
			var needsSamlAssertion =
				launchMessage.Launchable.IsWebApp
					? (launchMessage.Launchable as IWebApp)?.WebAppDetails?.SamlCookieDomains?.Length > 0
					: launchMessage.Launchable.StartupTokenDetails?.NeedSamlAssertion;

			// Null from the non-web branch (no StartupTokenDetails) is treated like false, so the
			// check is skipped.
			if (needsSamlAssertion != true)
			{
				return;
			}

			SecureString samlAssertion = launchMessage.Launchable.CidpSupported
				? _toolbarContext.Session?.CidpSamlAssertion
				: _toolbarContext.Session?.SamlAssertion;

			string samlSourceLabel = launchMessage.Launchable.CidpSupported ? "CIDP" : "WebSSO";
			string requiredFaLabel = launchMessage.Launchable.RequiredAuthentication == RequiredAuthentication.TwoFA ? "2FA" : "1FA";

			bool suppressFaneesCheck = false;
			// The flag only lowers the 2FA strength check on NgLite instances; login id must still
			// match.
			if (_toolbarContext.IsNgLiteInstance && _personalFeatureFlagManager.GetFlagValue("toolbar.secondary.suppress.twofa", false))
			{
				Log.Info("'toolbar.secondary.suppress.twofa' is enabled. Will skip FA-ness check.");
				suppressFaneesCheck = true;
			}

			string errorMessagePrefix =
				$"App {launchMessage.Launchable.AppKey} requires {requiredFaLabel} SAML for '{_toolbarContext.Session?.UserLogin}' from {samlSourceLabel}";

			if (samlAssertion == null)
			{
				// Let's throw right away telling the same problem there because tons of people do not read the logs
				// but only error messages and jump to conclusions, as usual
				var message = $"{errorMessagePrefix}, but the SAML is currently unavailable.";

				throw new AppLaunchFailWithRecommendationException(message, message, null);
			}

			var jwt = _samlAssertionParser.Parse(SecureStringHelper.ToPlainString(samlAssertion));

			// Session is non-null here because a null session would have produced a null assertion
			// and thrown above.
			bool loginIdMatches = string.Equals(jwt.LoginId, _toolbarContext.Session.UserLogin, StringComparison.InvariantCultureIgnoreCase);

			// Apps needing 1FA accept any authentication type; only TwoFA apps demand a two-factor
			// SAML authentication type.
			bool faMatches = suppressFaneesCheck ||
			                 launchMessage.Launchable.RequiredAuthentication != RequiredAuthentication.TwoFA ||
			                 jwt.AuthenticationType.IsTwoFa();

			if (!loginIdMatches || !faMatches)
			{
				var message = errorMessagePrefix +
							  $", but SAML issued by {samlSourceLabel} was {SamlAuthenticationTypeHelpers.Factors(jwt.AuthenticationType)}FA " +
							  $"({jwt.AuthenticationType}) for '{jwt.LoginId}'.";
				throw new AppLaunchFailWithRecommendationException(message, message, null);
			}
		}
	}
}
