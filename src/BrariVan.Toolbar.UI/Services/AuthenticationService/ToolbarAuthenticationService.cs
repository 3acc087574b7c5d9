/*
 * Runs the toolbar login and returns the resulting session. The three public entry points are
 * startup login, re-authentication and upgrade to a higher level. Each one feeds a shared
 * pipeline: a private overload builds AuthSettings from stored toolbar settings, and the public
 * PerformAuthentication picks an identity provider and runs either the older workflow login or the
 * login service. That method then checks the required level and, for a main login, updates the
 * toolbar context, cookies and stored last-user settings before MIS events are sent in the
 * background. UpgradeAuthenticationDialog runs such an authentication on the thread pool, can
 * cancel it, and marshals window and footer updates to the main context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Magneto.Automation.Contracts;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Model.Authentication;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using Common.Logging;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.UI.Services.AuthenticationService
{
	/// <summary>
	/// Each successful path ends in the public PerformAuthentication overload, so the level check,
	/// SAML complement and main-login side effects happen in one place.
	/// </summary>
	public class ToolbarAuthenticationService : IToolbarAuthenticationService
	{
		private static readonly ILog Log = LogManager.GetLogger<ToolbarAuthenticationService>();

		private readonly IToolbarContext _toolbarContext;
		private readonly IToolbarContextWriter _toolbarContextWriter;
		private readonly Model.Authentication.IAuthenticationService _authenticationService;
		private readonly ILoginWorkflowFactory _loginWorkflowFactory;
		private readonly ISettingsProvider _settingsProvider;
		/// <summary>
		/// Both MIS client factories are invoked on every PublishMisEvents call, so a client is
		/// obtained per login rather than held by this service.
		/// </summary>
		private readonly Func<IMISServiceClient> _misServiceFactory;
		private readonly Func<IMISPublicServiceClient> _misPublicServiceFactory;
		private readonly IRunningApplicationRepository _runningAppRepository;
		private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
		private readonly ISamlComplementer _samlComplementer;
		private readonly IIdentityProviderSelector _identityProviderSelector;
		private readonly ILoginService _loginService;
		private readonly IWebSsoCookieAppender _webSsoCookieAppender;
		private readonly ILinkedAccountAuthenticator _linkedAccountAuthenticator;

		public ToolbarAuthenticationService(
			IToolbarContext toolbarContext,
			IToolbarContextWriter toolbarContextWriter,
			Model.Authentication.IAuthenticationService authenticationService,
			ILoginWorkflowFactory loginWorkflowFactory,
			ISettingsProvider settingsProvider,
			Func<IMISServiceClient> misServiceFactory,
			Func<IMISPublicServiceClient> misPublicServiceFactory,
			IRunningApplicationRepository runningAppRepository,
			IRequiredAuthenticationProvider requiredAuthenticationProvider,
			ISamlComplementer samlComplementer,
			IIdentityProviderSelector identityProviderSelector,
			ILoginService loginService,
			IWebSsoCookieAppender webSsoCookieAppender,
			ILinkedAccountAuthenticator linkedAccountAuthenticator
			)
		{
			_toolbarContext = toolbarContext;
			_toolbarContextWriter = toolbarContextWriter;
			_authenticationService = authenticationService;
			_loginWorkflowFactory = loginWorkflowFactory;
			_settingsProvider = settingsProvider;
			_misServiceFactory = misServiceFactory;
			_misPublicServiceFactory = misPublicServiceFactory;
			_runningAppRepository = runningAppRepository;
			_requiredAuthenticationProvider = requiredAuthenticationProvider;
			_samlComplementer = samlComplementer;
			_identityProviderSelector = identityProviderSelector;
			_loginService = loginService;
			_webSsoCookieAppender = webSsoCookieAppender;
			_linkedAccountAuthenticator = linkedAccountAuthenticator;
		}

		/// <summary>
		/// Keeps the given user fixed (keepLastUser), complements the SAML assertion and marks the
		/// login as user-initiated, at the highest level that running or starting apps need.
		/// </summary>
		public async Task PerformReauthentication(ISplashScreenWindowViewModel splashScreenWindowViewModel, string reauthenticateAs)
		{
			var appRunningStates = _runningAppRepository.GetRunningOrStartingApplications();
			// With no running or starting apps the level is Any; otherwise the highest level
			// any of them requires, so re-login never drops below what a running app needs.
			var requiredAuthentication = appRunningStates.Length == 0 ? RequiredAuthentication.Any : appRunningStates.Max(x => x.Launchable.RequiredAuthentication);
			Log.InfoFormat("Perform re-authentication for {0} with minimum required level {1}", reauthenticateAs, requiredAuthentication);
			await PerformAuthentication(splashScreenWindowViewModel, reauthenticateAs, true, true, requiredAuthentication, initiatedByUser: true);
		}

		/// <summary>
		/// Startup login: the user name comes from stored settings when available, the user may
		/// change it, no SAML complement runs, and the level is Any, so transparent authentication
		/// can be used if configured.
		/// </summary>
		public async Task<ISession> PerformAuthentication(ISplashScreenWindowViewModel splashScreenWindowViewModel, IPerformanceMonitor startupPerfMonitor)
		{
			Log.InfoFormat("Perform authentication");
			return await PerformAuthentication(splashScreenWindowViewModel, null, false, false, performanceMonitor:startupPerfMonitor);
		}

		/// <summary>
		/// Completes as soon as the first of three things happens: the login started here finishes,
		/// an Authenticated event arrives whose login type satisfies the required level, or the
		/// token is canceled. For example, if another window raises Authenticated with a matching
		/// TwoFA session first, this method returns without waiting for its own login.
		/// </summary>
		public async Task PerformUpgradeAuthentication(ISplashScreenWindowViewModel splashScreenViewModel, RequiredAuthentication requiredAuthentication, ILaunchable[] apps, CancellationToken cancellationToken)
		{
			var toolbarAuthenticated = new TaskCompletionSource<ISession>();
			Action<ISession> onAuthenticated = session =>
			{
				// Sessions below the required level are ignored here, so a lower-level login
				// elsewhere does not end the wait.
				if (_requiredAuthenticationProvider.Matches(requiredAuthentication, session.LoginType))
				{
					toolbarAuthenticated.TrySetResult(session);
				}
			};
			var canceled = new TaskCompletionSource();
			// The registration is disposed in the finally block, so a later cancellation has no
			// effect once this method has returned.
			var cancellationRegistration = cancellationToken.Register(() => canceled.TryComplete());

			// Subscribing before the login starts ensures an Authenticated event raised during
			// that login is not missed.
			_toolbarContext.Authenticated += onAuthenticated;
			try
			{
				var authenticateTask = PerformAuthentication(splashScreenViewModel, _toolbarContext.Session.UserLogin, true, true, requiredAuthentication, apps: apps);
				var completedTask = await TaskHelper.WhenAny(toolbarAuthenticated.Task, authenticateTask, canceled.Task);
				if (completedTask == authenticateTask)
				{
					// Only when the login started here wins the race are its exceptions surfaced
					// to the caller, including a LoginException for a wrong level.
					await authenticateTask; // rethrow exception if necessary
				}
				else
				{
					// When the event or cancellation wins, the started login keeps running, and
					// its result is not awaited here.
					TaskHelper.IgnoreAwait(authenticateTask.IgnoreCancellation());
				}
			}
			finally
			{
				_toolbarContext.Authenticated -= onAuthenticated;
				cancellationRegistration.Dispose();
				// The splash view model is disposed on every outcome, so callers must not reuse it
				// after this method returns.
				splashScreenViewModel.Dispose();
			}
		}

		private async Task<ISession> PerformAuthentication(ISplashScreenWindowViewModel splashScreenWindowViewModel, string providedLoginName, bool keepLastUser, bool complementSaml, RequiredAuthentication requiredAuthentication = RequiredAuthentication.Any, IPerformanceMonitor performanceMonitor = null, ILaunchable[] apps = null, bool initiatedByUser = false)
		{
			// Use transparent authentication only for first login
			bool useTransparentAuthentication = requiredAuthentication == RequiredAuthentication.Any && _toolbarContext.Configuration.UseTransparentAuthentication;
			// An explicit login name wins; with null, the last user name saved by
			// SaveLastToolbarLoginAndType is used.
			var lastLoginName = providedLoginName ?? await LoadLastToolbarLoginName();
			var lastLoginType = await LoadLastAuthenticationType(requiredAuthentication);
			var hasWebSsoLessApplicationsLastTime = await LoadHasWebSsoLessApplicationsLastTime();
			var authSettings = new AuthSettings(
				LoginScope.MainLogin,
				requiredAuthentication,
				lastLoginName,
				keepLastUser,
				lastLoginType,
				useTransparentAuthentication,
				apps,
				hasWebSsoLessApplicationsLastTime,
				initiatedByUser,
				_toolbarContext.Configuration.UseSecondaryMsaLoginId,
				complementSaml);
			return await PerformAuthentication(splashScreenWindowViewModel, authSettings, performanceMonitor);
		}

		public async Task<ISession> PerformAuthentication(
			ISplashScreenWindowViewModel splashScreenWindowViewModel,
			AuthSettings authSettings,
			IPerformanceMonitor performanceMonitor = null)
		{
			ISession session;
			// The provider is asked on each call, so the same settings may run through either
			// login path; an unlisted provider type throws.
			switch (await _identityProviderSelector.GetIdentityProvider())
			{
			case IdentityProviderType.WebSSO:
				session = await PerformOldLogin(splashScreenWindowViewModel, authSettings, performanceMonitor);
				break;
			case IdentityProviderType.CIDP:
				session = await PerformNewLogin(splashScreenWindowViewModel, authSettings);
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}

			// This check runs before any SAML complement, context update or saving. For example,
			// if TwoFA was required but the session's login type does not match it, a
			// LoginException with IncorrectAuthenticationType is thrown and nothing is stored.
			if (!_requiredAuthenticationProvider.Matches(authSettings.RequiredAuthentication, session.LoginType))
			{
				throw new LoginException($"Required authentication type was '{authSettings.RequiredAuthentication}', but login was performed as '{session.LoginType}'", LoginErrorType.IncorrectAuthenticationType);
			}

			if (authSettings.ComplementSaml)
			{
				// The complement runs with no cancellation token, so it cannot be aborted from
				// here.
				session = await _samlComplementer.Complement(session, System.Threading.CancellationToken.None);
			}

			// Only the main login scope changes shared state; other scopes get a session back with
			// only the MIS events published.
			if (authSettings.LoginScope == LoginScope.MainLogin)
			{
				if (session.SamlAssertion != null)
				{
					// The assertion is appended to the default URLs before the context announces
					// the login.
					_webSsoCookieAppender.AppendToDefaultUrls(session.SamlAssertion.ToPlainString());
				}

				_toolbarContextWriter.LoggedIn(session);
				// Caches are cleared after LoggedIn, so later settings reads are not served from
				// data cached before this session; the save below then runs against fresh
				// settings.
				_settingsProvider.ClearCaches();

				await SaveLastToolbarLoginAndType(session);
			}

			// Publishing is not awaited and errors are only logged, so a failing MIS call never
			// fails or delays the login.
			TaskHelper.IgnoreAwait(PublishMisEvents(session), Log, "Error on publishing MIS events after login");

			return session;
		}

		private async Task<ISession> PerformNewLogin(
			ISplashScreenWindowViewModel splashScreenWindowViewModel,
			AuthSettings authSettings)
		{
			// Starts from the stored or provided user and login type; CanChangeUsername is the
			// inverse of KeepLastUser, so re-authentication pins the name.
			var authenticationContext = new AuthenticationContext
			{
				Username = authSettings.LastLoginName,
				CanChangeUsername = !authSettings.KeepLastUser,
				LoginType = authSettings.LastLoginType,
				RequiredAuthentication = authSettings.RequiredAuthentication,
				UseTransparentAuthentication = authSettings.UseTransparentAuthentication,
				LoginScope = authSettings.LoginScope,
			};

			// The secondary login overrides the context: the secondary id becomes a fixed user
			// name, the login type is locked to LinkedSecondaryLogin and transparent
			// authentication is turned off.
			if (authSettings.UseSecondaryMsaLogin)
			{
				authenticationContext.Username = authSettings.SecondaryMsaLoginId;
				authenticationContext.CanChangeUsername = false;
				authenticationContext.CanChangeLoginType = false;
				authenticationContext.UseTransparentAuthentication = false;
				authenticationContext.LoginType = LoginType.LinkedSecondaryLogin;
			}

			ISession session;
			try
			{
				// The splash window is hidden while the login service shows its own UI, and the
				// finally block restores it even when login throws.
				splashScreenWindowViewModel.Hide();
				session = await _loginService.Login(authenticationContext);
			}
			finally
			{
				splashScreenWindowViewModel.Unhide();
			}

			if (authSettings.UseSecondaryMsaLogin)
			{
				// The session from the secondary login is then passed with the secondary id to the
				// linked account authenticator, and its result replaces the session.
				session = await _linkedAccountAuthenticator.Authenticate(authSettings.SecondaryMsaLoginId, session, System.Threading.CancellationToken.None);
			}

			return session;
		}

		private async Task<ISession> PerformOldLogin(ISplashScreenWindowViewModel splashScreenWindowViewModel, AuthSettings authSettings, IPerformanceMonitor performanceMonitor)
		{
			ISession session;
			// The splash workflow is disposed as soon as Authenticate completes, before the
			// session is adjusted.
			using (var splashScreenWorkflow = splashScreenWindowViewModel.StartSplashScreenWorkflow())
			{
				var loginWorkflow = _loginWorkflowFactory.Create(splashScreenWorkflow, LoginMode.Primary, authSettings, performanceMonitor);
				session = await _authenticationService.Authenticate(loginWorkflow, authSettings);
			}
			// Sessions from this path are always marked to be remembered, so
			// SaveLastToolbarLoginAndType always stores them; sessions from PerformNewLogin keep
			// whatever value the login service set.
			session.RememberUsername = true;
			return session;
		}

		private async Task<string> LoadLastToolbarLoginName()
		{
			Log.Info("User name has been got from user settings");
			// The log line is written before the settings are read, so it also appears when the
			// read fails.
			return (await _settingsProvider.GetSettingsAsync<ToolbarSettings>()).LastUserName;
		}

		private async Task<bool> LoadHasWebSsoLessApplicationsLastTime()
		{
			return (await _settingsProvider.GetSettingsAsync<ToolbarSettings>()).HasWebSsoLessApplications;
		}

		private async Task<LoginType?> LoadLastAuthenticationType(RequiredAuthentication requiredAuthentication)
		{
			Log.InfoFormat("Get Last Login type for {0}", requiredAuthentication);
			var toolbarSettings = await _settingsProvider.GetSettingsAsync<ToolbarSettings>();
			// Any falls back to the default login type when none is stored; TwoFA may return
			// null when no 2FA login was ever saved. Any other level throws.
			switch (requiredAuthentication)
			{
				case RequiredAuthentication.Any:
					// With no stored value, GetValueOrDefault returns the enum's default value
					// instead of null.
					return toolbarSettings.LastLoginType.GetValueOrDefault();
				case RequiredAuthentication.TwoFA:
					return toolbarSettings.LastTwoFALoginType;
				default:
					throw new ArgumentOutOfRangeException("requiredAuthentication");
			}
		}

		private async Task SaveLastToolbarLoginAndType(ISession session)
		{
			// When RememberUsername is false, neither the name nor either login type is written,
			// so the previous values stay in place.
			if (!session.RememberUsername)
			{
				Log.Info("session.RememberUsername is 'false', will not save");
				return;
			}
			var lastUsername = session.UserLogin;
			var authenticationType = session.LoginType;
			Log.InfoFormat("saving - {0} authenticated by {1}", lastUsername, authenticationType);
			await _settingsProvider.UpdateSettings<ToolbarSettings>(toolbarSettings =>
			{
				toolbarSettings.LastUserName = lastUsername;
				toolbarSettings.LastLoginType = authenticationType;
				// The TwoFA slot is only overwritten by logins that satisfy TwoFA. A later non-2FA
				// login therefore leaves the last 2FA type in place for
				// LoadLastAuthenticationType(TwoFA) to offer during an upgrade.
				if (_requiredAuthenticationProvider.Matches(RequiredAuthentication.TwoFA, authenticationType)) // yes 2FA login
				{
					toolbarSettings.LastTwoFALoginType = authenticationType;
				}
				return toolbarSettings;
			});
		}

		private async Task PublishMisEvents(ISession session)
		{
			// A local anonymous login is reported to the public endpoint as a failed login with an unknown
			// reason; every other type is reported as a success.
			if (session.LoginType == LoginType.LocalAnonymous)
			{
				await _misPublicServiceFactory().RegisterFailedLoginEvent(LoginType.LocalAnonymous, LoginResult.AuthenticationFailure, session.UserLogin);
			}
			else
			{
				await _misServiceFactory().RegisterLoginEvent(session.LoginType, LoginResult.Success, session.ConnectionType, session.IdentityProvider);
			}
		}
	}

	/// <summary>
	/// Wraps one running authentication for an upgrade prompt. The task starts in the constructor
	/// and is exposed as Completion, and Close cancels it through the shared token source.
	/// </summary>
	internal sealed class UpgradeAuthenticationDialog : IUpgradeAuthenticationDialog
	{
		private static readonly ILog Log = LogManager.GetLogger<UpgradeAuthenticationDialog>();

		private readonly ISplashScreenWindowViewModel _viewModel;
		private readonly AuthenticationReason _reason;
		private readonly RequiredAuthentication _requiredAuthentication;
		/// <summary>
		/// The set removes duplicate names, while the list keeps the order in which each name was
		/// first seen, which is the order shown in the footer.
		/// </summary>
		private readonly HashSet<string> _waitingAppsSet = new HashSet<string>();
		private readonly List<string> _waitingApps = new List<string>();
		private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

		public UpgradeAuthenticationDialog(ISplashScreenWindowViewModel viewModel, AuthenticationReason reason, RequiredAuthentication requiredAuthentication, Func<CancellationToken, Task> authTaskFactory)
		{
			_viewModel = viewModel;
			_reason = reason;
			_requiredAuthentication = requiredAuthentication;
			// The factory runs on the thread pool and receives the token that Close cancels, so
			// callers observe the end of the task through Completion.
			Completion = TaskHelper.RunOnThreadPool(() => authTaskFactory(_cancellationTokenSource.Token));
		}

		public Task Completion { get; }

		public void BringToFrontAndCenterOnActiveScreen()
		{
			// Window calls are marshalled to the main context, and failures are logged rather than
			// thrown to the caller.
			TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(() => _viewModel.WindowContext.BringToFrontAndCenterOnActiveScreen()), Log, "Exception while centering window");
		}

		public void BringToFront()
		{
			TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(() => _viewModel.WindowContext.BringToFront()), Log, "Exception while flashing window");
		}

		public void UpdateWaitingApps(ILaunchable[] apps)
		{
			// Both collections and the footer are only changed inside this main-context callback,
			// not on the caller's thread.
			TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(() =>
			{
				foreach (var app in apps)
				{
					// For example, updates with apps A, B and then A, C leave the list as A, B, C,
					// and the footer names each app once.
					if (_waitingAppsSet.Add(app.DisplayName))
					{
						_waitingApps.Add(app.DisplayName);
					}
				}
				
				_viewModel.Footer = GetFooter(_reason, _requiredAuthentication, _waitingApps);
			}), Log, "Exception while updating footer");
		}

		public void Close()
		{
			_cancellationTokenSource.Cancel();
		}

		/// <summary>
		/// Unknown reasons throw; when called from UpdateWaitingApps, that exception is only logged
		/// and the footer is not updated.
		/// </summary>
		private static string GetFooter(AuthenticationReason reason, RequiredAuthentication requiredAuthentication, ICollection<string> apps)
		{
			switch (reason)
			{
				case AuthenticationReason.UpgradeAuthenticationLevel:
					return GetTwoFAFooter(requiredAuthentication, apps);
				case AuthenticationReason.ActivateLockedApp:
					return GetActivateFooter(requiredAuthentication, apps);
				case AuthenticationReason.StartPseudoLockedApp:
					return null;
				default:
					throw new ArgumentOutOfRangeException("reason", reason, null);
			}
		}

		private static string GetTwoFAFooter(RequiredAuthentication requiredAuthentication, ICollection<string> apps)
		{
			// Returns null for every input, so dialogs for an upgraded authentication level show
			// no footer.
			return null;
		}

		private static string GetActivateFooter(RequiredAuthentication requiredAuthentication, ICollection<string> apps)
		{
			// With no waiting apps there is no footer, rather than a sentence ending in an empty
			// list.
			if (apps == null || apps.Count == 0)
			{
				return null;
			}
			// For example, TwoFA with apps Mail and Chat gives "Please login with your security
			// device to activate Mail, Chat".
			return GetFooterPrefix(requiredAuthentication) + "activate " + string.Join(", ", apps);
		}

		private static string GetFooterPrefix(RequiredAuthentication requiredAuthentication)
		{
			return requiredAuthentication == RequiredAuthentication.TwoFA ? "Please login with your security device to " : "Please login to ";
		}
	}
}
