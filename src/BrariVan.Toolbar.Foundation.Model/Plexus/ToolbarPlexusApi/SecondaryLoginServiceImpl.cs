/*
 * Serves secondary logins over Plexus interop: listing, renaming and deleting cached login items,
 * and launching an app under one of them. Listing and editing work only against the secondary
 * login cache. LaunchAppAs resolves the app, obtains a session through TryToGetSession, stores
 * that session back in the cache, then hands app and session to the launch-as service. Session
 * selection tries, in order: a fresh login when no name is given, a session-less placeholder when
 * the toolbar did not authenticate with SAML, the toolbar's current session, a still-valid cached
 * session, and finally a new login for the named item. All dependencies but the feature flag
 * manager are lazy, so each is resolved only when a call first needs it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Interop;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal class SecondaryLoginServiceImpl : ISecondaryLoginServiceImpl
                                             , SecondaryLoginService.IGetSecondaryLoginsImpl
                                             , SecondaryLoginService.IEditSecondaryLoginImpl
                                             , SecondaryLoginService.IDeleteSecondaryLoginImpl
                                             , SecondaryLoginService.ILaunchAppAsImpl
    {
        /// <summary>
        /// Message templates for the exceptions thrown back to interop callers; only the first and
        /// last take a format argument.
        /// </summary>
        private const string ThereIsNoLoginItemWith0Name = "There is no login item with {0} name";
        private const string LoginItemNameShouldBeNotEmpty = "Login item name should be not empty";
        private const string LoginItemNameShouldBeUnique = "Login item name should be unique";
        private const string Application0WasNotFound = "Application with key '{0}' was not found in user's app list";

        private static readonly ILogger Log = LogManager.GetLogger<SecondaryLoginServiceImpl>();
        /// <summary>
        /// A cached session is reused only if at least this much time remains before it expires: 20
        /// minutes left reuses it, 10 minutes left forces a new login.
        /// </summary>
        private static readonly TimeSpan SessionExpirationShift = TimeSpan.FromMinutes(15d);

        private readonly Lazy<ISecondaryLoginCache> _secondaryLoginCache;
        private readonly Lazy<IToolbarContext> _toolbarContext;
        private readonly Lazy<IAppsCache> _appsCache;
        private readonly Lazy<ISecondaryLoginService> _secondaryLoginService;
        private readonly Lazy<ILaunchAsService> _launchAsService;
        private readonly Lazy<IRequiredAuthenticationProvider> _requiredAuthenticationProvider;
        private readonly IFeatureFlagManager _featureFlagManager;

        public SecondaryLoginServiceImpl(
            Lazy<ISecondaryLoginCache> secondaryLoginCache,
            Lazy<IToolbarContext> toolbarContext,
            Lazy<IAppsCache> appsCache,
            Lazy<ISecondaryLoginService> secondaryLoginService,
            Lazy<ILaunchAsService> launchAsService,
            Lazy<IRequiredAuthenticationProvider> requiredAuthenticationProvider,
            IFeatureFlagManager featureFlagManager)
        {
            _secondaryLoginCache = secondaryLoginCache;
            _toolbarContext = toolbarContext;
            _appsCache = appsCache;
            _secondaryLoginService = secondaryLoginService;
            _launchAsService = launchAsService;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _featureFlagManager = featureFlagManager;
        }

        public Task<GetSecondaryLoginsResponse> GetSecondaryLogins(Empty request, MethodCallContext context)
        {
            // Items are split by IsLinked into two disjoint lists; each list keeps the cache's
            // order.
            var loginItems = _secondaryLoginCache.Value.GetAll();
            var nonLinkedLoginItems = loginItems.Where(x => !x.IsLinked)
                                                .Select(item => item.Name)
                                                .ToArray();
            var linkedLoginItems = loginItems.Where(x => x.IsLinked)
                                             .Select(item => item.Name)
                                             .ToArray();
            var response = new GetSecondaryLoginsResponse();
            response.SecondaryLogins.AddRange(nonLinkedLoginItems);
            // Masked names are built from the same array in the same order, so index i of
            // SecondaryLogins and of MaskedSecondaryLogins refer to the same item; likewise for
            // the linked pair.
            response.MaskedSecondaryLogins.AddRange(nonLinkedLoginItems.Select(WebssoIdMasker.MaskWebSsoId));
            response.LinkedSecondaryLogins.AddRange(linkedLoginItems);
            response.MaskedLinkedSecondaryLogins.AddRange(linkedLoginItems.Select(WebssoIdMasker.MaskWebSsoId));
            return Task.FromResult(response);
        }

        public Task<Empty> EditSecondaryLogin(EditSecondaryLoginRequest request, MethodCallContext context)
        {
            var secondaryLoginChangeService = _secondaryLoginCache.Value;
            var oldLoginItemName = request.OldLoginItemName;
            // The old item must exist before anything is validated about the new name.
            var oldLoginItem = secondaryLoginChangeService.Find(oldLoginItemName);
            if (oldLoginItem is null)
                throw new Exception(string.Format(ThereIsNoLoginItemWith0Name, oldLoginItemName));
            var newLoginItemName = request.NewLoginItemName;
            if (string.IsNullOrEmpty(newLoginItemName))
                throw new Exception(string.Format(LoginItemNameShouldBeNotEmpty));
            // This also rejects renaming an item to its own current name, because Find on that
            // name returns the item itself.
            if (secondaryLoginChangeService.Find(newLoginItemName) is not null)
                throw new Exception(string.Format(LoginItemNameShouldBeUnique));
            // Only reached after all three checks pass, so the cache is never modified by a
            // rejected request.
            secondaryLoginChangeService.ModifySecondaryLogin(oldLoginItem, newLoginItemName);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> DeleteSecondaryLogin(DeleteSecondaryLoginRequest request, MethodCallContext context)
        {
            var secondaryLoginCache = _secondaryLoginCache.Value;
            var loginItemName = request.LoginItemName;
            var loginItem = secondaryLoginCache.Find(loginItemName);
            if (loginItem is null)
                throw new Exception(string.Format(ThereIsNoLoginItemWith0Name, loginItemName));
            // The item found by name is passed to the cache, not the raw name.
            secondaryLoginCache.DeleteSecondaryLogin(loginItem);
            return Task.FromResult(new Empty());
        }

        public async Task<LaunchAppAsResponse> LaunchAppAs(
            LaunchAppAsRequest request,
            MethodCallContext context)
        {
            var appsCache = _appsCache.Value;
            var appKey = request.AppKey;
            var app = appsCache.GetAppOrNull(appKey);
            // The app key must be in the user's cached app list; otherwise no login is attempted.
            if (app is null)
                throw new Exception(string.Format(Application0WasNotFound, appKey));
            var name = request.Name;
            ISession session;
            try
            {
                // A null context falls back to CancellationToken.None, so the session lookup can
                // still run.
                session = await TryToGetSession(name, _secondaryLoginCache.Value, app, context?.CancellationToken ?? CancellationToken.None);
                // Storing the session before launching means a session obtained by a fresh login
                // is cached even if the launch then fails.
                _secondaryLoginCache.Value.AddOrUpdateSecondaryLogin(session);
                await _launchAsService.Value.LaunchAppAs(app, LaunchReferrer.SecondaryLogin, session);
                return new LaunchAppAsResponse();
            }
            catch (OperationCanceledException ex) when (!context.CancellationToken.IsCancellationRequested)
            {
                Log.Warn("Caught cancellation exception during attempt to launch app " + appKey + " under secondary login. Returning CancelledByUser result", ex);
                return new LaunchAppAsResponse() {CancelledByUser = new Empty()};
            }
        }

        private async Task<ISession> TryToGetSession(string loginItemName,
                                                        ISecondaryLoginCache secondaryLoginCache,
                                                        IToolbarApp app,
                                                        CancellationToken cancellationToken)
        {
            var secondaryLoginService = _secondaryLoginService.Value;
            var toolbarContext = _toolbarContext.Value;

            if (string.IsNullOrEmpty(loginItemName)) 
            {
                // With no login item name, the login service is asked for a new, unlinked login
                // without a username.
                return await secondaryLoginService.Login(app: app, username: null, isLinked: false, cancellationToken);
            }
            if (!toolbarContext.AuthenticatedWithSaml)
            {
                // Without SAML authentication no login is attempted; the launch uses a placeholder
                // session carrying only the item name.
                return new WebSSOLessSession(loginItemName);
            }
            
            // if session has been found
            if (toolbarContext.Session is not null && string.Equals(loginItemName, toolbarContext.Session.UserLogin, StringComparison.InvariantCultureIgnoreCase))
            {
                return toolbarContext.Session;
            }

            var loginItem = secondaryLoginCache.Find(loginItemName);
            
            // changing current session with valid session
            if (loginItem?.Session is not null 
                && (loginItem.Session.ExpiryDateUtc - DateTime.UtcNow >= SessionExpirationShift)
                && _requiredAuthenticationProvider.Value.Matches(GetRequiredAuthentication(app, toolbarContext), loginItem.Session.LoginType))
            {
                return loginItem.Session;
            }
            // login with secondary login
            return await secondaryLoginService.Login(app: app, username: loginItemName, isLinked: loginItem?.IsLinked == true, cancellationToken);
        }

        /// <summary>
        /// The app's required authentication is lowered to Any only when the suppress-2FA flag
        /// is on and the current session already meets TwoFA. If the flag is not
        /// initialised it counts as off.
        /// </summary>
        private RequiredAuthentication GetRequiredAuthentication(IToolbarApp app, IToolbarContext toolbarContext)
        {
            var requiredAuth = app.RequiredAuthentication;
            bool skipTwoFaForElevatedLogin = _featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.secondary.suppress.twofa", defaultValue: false);
            // The lowering is checked against the toolbar's current session, not the secondary
            // session being chosen.
            if (skipTwoFaForElevatedLogin
                && toolbarContext.Session is not null
                && _requiredAuthenticationProvider.Value.Matches(RequiredAuthentication.TwoFA, toolbarContext.Session.LoginType))
            {
                requiredAuth = RequiredAuthentication.Any;
            }
            return requiredAuth;
        }
    }
}
