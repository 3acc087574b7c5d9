/*
 * Performs a second login for an app that needs its own authentication on top of the current
 * session. Login works out the required level, which a feature flag can lower to Any. It upgrades
 * a linked session whose login type does not match the app. Then it shows a topmost splash screen
 * and authenticates through either the linked-account authenticator or the toolbar authentication
 * service. After success it stores the login type in SecondaryLoginSettings and raises Authorized.
 * LoadLastLoginType reads that record back, falling back to ToolbarSettings, to preselect the next
 * login. LoginSafe wraps Login and turns any exception into null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.Authentication;
using YAXLib;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.UI.Services
{
    [ManualRegistration]
    internal sealed class SecondaryLoginService : ISecondaryLoginService
    {
        private static readonly ILog Log = LogManager.GetLogger<SecondaryLoginService>();

        private readonly ISplashScreenService _splashScreenService;
        private readonly ILoginWorkflowFactory _loginWorkflowFactory;
        private readonly IAuthenticationService _authenticationService;
        private readonly ILinkedAccountAuthenticator _linkedAccountAuthenticator;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IToolbarContext _toolbarContext;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly IUpgradeAuthenticationService _upgradeAuthenticationService;
        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly ISamlComplementer _samlComplementer;
        private readonly IToolbarAuthenticationService _toolbarAuthenticationService;

        /// <summary>
        /// The empty default handler lets the event be raised without a null check when nobody
        /// subscribed.
        /// </summary>
        public event Action<ISession> Authorized = _ => { };

        public SecondaryLoginService(ISplashScreenService splashScreenService, ILoginWorkflowFactory loginWorkflowFactory, 
            IAuthenticationService authenticationService, ILinkedAccountAuthenticator linkedAccountAuthenticator, 
            ISettingsProvider settingsProvider, IToolbarContext toolbarContext, IRequiredAuthenticationProvider requiredAuthenticationProvider, IUpgradeAuthenticationService upgradeAuthenticationService, IFeatureFlagManager featureFlagManager, ISamlComplementer samlComplementer, IToolbarAuthenticationService toolbarAuthenticationService)
        {
            _splashScreenService = splashScreenService;
            _loginWorkflowFactory = loginWorkflowFactory;
            _authenticationService = authenticationService;
            _linkedAccountAuthenticator = linkedAccountAuthenticator;
            _settingsProvider = settingsProvider;
            _toolbarContext = toolbarContext;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _upgradeAuthenticationService = upgradeAuthenticationService;
            _featureFlagManager = featureFlagManager;
            _samlComplementer = samlComplementer;
            _toolbarAuthenticationService = toolbarAuthenticationService;
        }

        /// <summary>
        /// Cancellation exceptions are caught here too, so a cancelled login also comes back as
        /// null.
        /// </summary>
        public async Task<ISession> LoginSafe(ILaunchable app, string username = null, bool isLinked = false, CancellationToken cancellationToken = default)
        {
            try
            {
                return await this.Login(app, username, isLinked, cancellationToken);
            }
            catch (Exception ex)
            {
                Log.Warn("Exception happened during secondary login", ex);
                return null;
            }
        }

        public async Task<ISession> Login(ILaunchable app, string username = null, bool isLinked = false, CancellationToken cancellationToken = default)
        {
            var requiredAuthentication = app.RequiredAuthentication;
            // "We need to suppress the presentation and support of Two Factor authentication for Secondary logins when
            // the environment variable is true and the primary login was web sso with MFA when launching Magneto."
            if (_featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.secondary.suppress.twofa", false) &&
                _toolbarContext.Session != null && _requiredAuthenticationProvider.Matches(
                    RequiredAuthentication.TwoFA, _toolbarContext.Session.LoginType))
            {
                requiredAuthentication = RequiredAuthentication.Any;
            }
            
            string footer = null;
            // The footer is shown only when a specific level is required, so no footer appears for
            // Any.
            if (requiredAuthentication != RequiredAuthentication.Any)
            {
                footer = "Please login with your security device to launch " + app.DisplayName;
            }

            // This uses app.RequiredAuthentication, not the possibly lowered value, so the flag
            // never skips the upgrade. It also reads the current session, so a linked login needs
            // one to exist.
            if (isLinked && !_requiredAuthenticationProvider.Matches(app.RequiredAuthentication , _toolbarContext.Session.LoginType))
            {
                await _upgradeAuthenticationService.UpgradeAuthentication(cancellationToken, AuthenticationReason.UpgradeAuthenticationLevel, new ILaunchable[] {app});
            }

            using (var splashScreenViewModel = _splashScreenService.ShowSplashScreen(null, new SplashScreenSettings()
            {
                Footer = footer,
                Topmost = true
            }))
            using (cancellationToken.Register(() => splashScreenViewModel?.Close()))
            {
                ISession session;
                if (isLinked)
                {
                    session = await _linkedAccountAuthenticator.Authenticate(username, _toolbarContext.Session,
                        cancellationToken, LoginScope.SideLogin);
                }
                else
                {
                    // This runs on the main context without being awaited; a failure is only
                    // logged.
                    TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(() => splashScreenViewModel.WindowContext.BringToFrontAndCenterOnActiveScreen()), Log, "Exception on bring to front secondary login dialog");

                    // An error loading the last type is logged instead of stopping the login,
                    // which then goes ahead without that preselection.
                    var lastLoginType = await TaskHelper.LogAndIgnoreExceptions(LoadLastLoginType(requiredAuthentication), Log, "error on loading last login type");
                    // The fourth argument is true only for a non-empty username, so null or ""
                    // gives false.
                    var authSettings = new Foundation.Model.Authentication.AuthSettings(LoginScope.SideLogin,
                        requiredAuthentication, username, !string.IsNullOrEmpty(username), lastLoginType, false,
                        new ILaunchable[] {app}, false, false, "", true);
                    session = await _toolbarAuthenticationService.PerformAuthentication(splashScreenViewModel, authSettings);
                }

                // The login type is saved before Authorized fires, so handlers run after the
                // record is updated.
                await TaskHelper.LogAndIgnoreExceptions(SaveLastLoginType(session.LoginType), Log, "error on saving last login type");

                Authorized(session);

                return session;
            }
        }

        private async Task<LoginType?> LoadLastLoginType(RequiredAuthentication requiredAuthentication)
        {
            Log.InfoFormat("Get Last Login type for {0}", requiredAuthentication);

            var settings = await _settingsProvider.GetSettingsAsync<SecondaryLoginSettings>();
            var toolbarSettings = await _settingsProvider.GetSettingsAsync<ToolbarSettings>();
            switch (requiredAuthentication)
            {
                case RequiredAuthentication.Any:
                    // The secondary record wins. When it holds no value, the primary toolbar
                    // setting is used, and the result is null if both are empty.
                    return settings.LastLoginType ?? toolbarSettings.LastLoginType;
                case RequiredAuthentication.TwoFA:
                    return settings.LastTwoFALoginType ?? toolbarSettings.LastTwoFALoginType;
                default:
                    // Only Any and TwoFA are handled; any other level throws.
                    throw new ArgumentOutOfRangeException(nameof(requiredAuthentication));
            }
        }

        private async Task SaveLastLoginType(LoginType loginType)
        {
            Log.InfoFormat("saving - authenticated by {0}", loginType);

            await _settingsProvider.UpdateSettings<SecondaryLoginSettings>(secondaryLoginSettings =>
            {
                // LastLoginType is always overwritten. LastTwoFALoginType changes only for types
                // that meet TwoFA, so it keeps the last qualifying one. LastEnhancedTwoFALoginType
                // is not written here.
                secondaryLoginSettings.LastLoginType = loginType;
                if (_requiredAuthenticationProvider.Matches(RequiredAuthentication.TwoFA, loginType))
                {
                    secondaryLoginSettings.LastTwoFALoginType = loginType;
                }

                return secondaryLoginSettings;
            });
        }
    }

    /// <summary>
    /// Stored through YAXLib as class attributes with a custom LoginType serializer. A missing
    /// attribute is ignored and read as null, so a settings file without these values still loads.
    /// </summary>
    class SecondaryLoginSettings
    {
        [YAXAttributeForClass()]
        [YAXErrorIfMissedAttribute(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
        public LoginType? LastLoginType { get; set; }

        [YAXAttributeForClass()]
        [YAXErrorIfMissedAttribute(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
        public LoginType? LastTwoFALoginType { get; set; }

        [YAXAttributeForClass()]
        [YAXErrorIfMissedAttribute(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
        public LoginType? LastEnhancedTwoFALoginType { get; set; }
    }
}
