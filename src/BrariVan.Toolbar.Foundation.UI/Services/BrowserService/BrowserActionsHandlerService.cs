/*
 * Routes requests from the embedded browser to toolbar services: app launches, the app market,
 * changes to the cached app list and favorites, SAML re-authentication, client clicks and
 * entitlement lookups. Every collaborator except the apps cache is held as a factory and called
 * inside each handler, so each request uses whatever instance the factory returns at that moment.
 * The class keeps only readonly fields, so handlers do not depend on one another and can be called
 * in any order. Each handler passes its input straight to one service, and only the favorites
 * handler reshapes it first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.EntitlementsService;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    /// <summary>
    /// Handles requests coming from the embedded browser; launch and app-market failures are shown
    /// to the user, while the other handlers let exceptions reach the caller.
    /// </summary>
    class BrowserActionsHandlerService : IBrowserActionsHandler
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this handler.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<BrowserActionsHandlerService>();
        /// <summary>
        /// Factories are invoked on each request rather than at construction, so a service is
        /// resolved only when a handler actually needs it.
        /// </summary>
        private readonly Func<IIntegratedAppLaunchService> _integratedAppLauncherFactory;
        private readonly Func<ILaunchService> _launchServiceFactory;
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        /// <summary>
        /// Held directly rather than through a factory; add, delete and favorites updates go
        /// straight to this one instance.
        /// </summary>
        private readonly IAppsCache _appsCache;
        private readonly Func<IWebAppReauthenticationService> _webAppReauthenticationServiceFactory;

        private readonly Func<IMissionControlForToolbar> _missionControlForToolbarFactory;
        private readonly Func<IEntitlementsServiceClient> _entitlementsServiceFactory;

        public BrowserActionsHandlerService(
            IAppsCache appsCache,
            Func<IIntegratedAppLaunchService> integratedAppLauncherFactory, 
            Func<ILaunchService> launchServiceFactory,
            Func<IUserMessageService> userMessageServiceFactory, 
            Func<IWebAppReauthenticationService> webAppReauthenticationServiceFactory, 
            Func<IMissionControlForToolbar> missionControlForToolbarFactory,
            Func<IEntitlementsServiceClient> entitlementsServiceFactory)
        {
            Argument.RequireNotNull(webAppReauthenticationServiceFactory, nameof(webAppReauthenticationServiceFactory));
            Argument.RequireNotNull(appsCache, nameof(appsCache));
            Argument.RequireNotNull(integratedAppLauncherFactory, nameof(integratedAppLauncherFactory));
            Argument.RequireNotNull(launchServiceFactory, nameof(launchServiceFactory));
            Argument.RequireNotNull(userMessageServiceFactory, nameof(userMessageServiceFactory));
            Argument.RequireNotNull(userMessageServiceFactory, nameof(missionControlForToolbarFactory));
            _integratedAppLauncherFactory = integratedAppLauncherFactory;
            _launchServiceFactory = launchServiceFactory;
            _appsCache = appsCache;
            _userMessageServiceFactory = userMessageServiceFactory;
            _webAppReauthenticationServiceFactory = webAppReauthenticationServiceFactory;
            _missionControlForToolbarFactory = missionControlForToolbarFactory;
            _entitlementsServiceFactory = entitlementsServiceFactory;
            _integratedAppLauncherFactory = integratedAppLauncherFactory;
        }

        /// <summary>
        /// Failures are handled in two layers: the launch service's own handling first, then the
        /// catch below for anything that still escapes.
        /// </summary>
        public async Task LaunchAppWithErrorHandling(string appKey, LaunchParameters launchParameters)
        {
            Log.Debug($"Launching app by browser request: id='{appKey}', launchParameters='{launchParameters}'");

            try
            {
                // Failures not handled inside the launch service fall back to the generic launch
                // error message.
                await _launchServiceFactory().LaunchAppWithErrorHandling(appKey, launchParameters).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while launching app by browser request", ex);
                await _userMessageServiceFactory().Show(UserMessageType.ErrorOnLaunchAppGeneric).ConfigureAwait(false);
            }
        }

        public async Task OpenAppMarketWithErrorHandling()
        {
            Log.DebugFormat("Opening app market by browser request");
            try
            {
                // The referrer passed is EmbeddedAppMarket, whereas the chat launch in
                // NewChatProcessManager uses LaunchReferrer.Toolbar.
                await _integratedAppLauncherFactory().StartLaunchAppMarket(LaunchReferrer.EmbeddedAppMarket).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while opening app market by browser request", ex);
                // The message task is awaited, so the returned task completes only after Show's
                // task does.
                await _userMessageServiceFactory().Show(UserMessageType.ErrorOnShowAppMarket).ConfigureAwait(false);
            }
        }

        public void AppDeleted(string appKey)
        {
            Log.DebugFormat("Deleting app from cache by browser request: appKey='{0}'", appKey);
            // Nothing is caught here, so whatever the cache throws for this key reaches the
            // browser caller.
            _appsCache.AppDeleted(appKey);
        }

        public void AppAdded(string appKey)
        {
            Log.DebugFormat("Adding app to cache by browser request: appKey='{0}'", appKey);
            _appsCache.AppAdded(appKey);
        }

        /// <summary>
        /// Takes a comma-separated list of app ids; an entry that is empty or not an integer
        /// becomes null, so positions stay aligned. For example "12,,abc,7" gives [12, null, null,
        /// 7].
        /// </summary>
        public void FavoritesChanged(string apps)
        {
            Log.DebugFormat("Changing favorites by browser request: apps='{0}'", apps);
            // A null list throws here, before anything reaches the cache.
            var splittedApps = apps.Split(new []{','});
            // One entry is added per split piece, so the array always has one more element than
            // the input has commas; "" gives [null] and "5," gives [5, null].
            var appIds = new System.Collections.Generic.List<int?>();
            foreach (var appString in splittedApps)
            {
                if (string.IsNullOrEmpty(appString))
                {
                    appIds.Add(null);
                    continue;
                }
                int appId;
                // TryParse with default styles accepts surrounding whitespace and a sign, so " 5"
                // gives 5 and "-3" gives -3, while "3000000000" overflows int and becomes null.
                if (!int.TryParse(appString, out appId))
                {
                    // Only non-numeric entries are logged, with the full list for context; empty
                    // entries become null silently.
                    Log.InfoFormat("Try to change favorites to list of app ({0}) one of them '{1}' is unknown", apps, appString);
                    appIds.Add(null);
                    continue;
                }
                appIds.Add(appId);
            }
            // The cache gets the whole parsed list in one call, after every entry has been
            // processed.
            _appsCache.FavoritesChanged(appIds.ToArray());
        }

        /// <summary>
        /// The new SAML is passed to web apps for re-authentication; failures are not caught here.
        /// </summary>
        public async Task SamlChanged(string saml)
        {
            Log.Info("Saml Changed");
            // The awaited task is the one the re-authentication service returns, so this method
            // finishes only when that work does.
            await _webAppReauthenticationServiceFactory().ReauthenticateWebAppsWithNewSaml(saml).ConfigureAwait(false);
        }

        /// <summary>
        /// Not async, so the mission control task is returned as is and its failures surface when
        /// the caller awaits it, while a failure in the factory call throws synchronously.
        /// </summary>
        public Task OnClientClicked(NativeWindowsMessage eventData)
        {
            Log.Info($"OnClientClicked {eventData}");
            return _missionControlForToolbarFactory().OnClientClicked(eventData);
        }

        /// <summary>
        /// A blank domain returns an empty array without calling the entitlements service.
        /// </summary>
        public async Task<string[]> GetPermissions(string domain)
        {
            // Whitespace-only input such as "  " also counts as blank.
            if (string.IsNullOrWhiteSpace(domain))
            {
                Log.Warn($"GetPermissions invoked with empty domain");
                return new string[0];
            }
            // Awaited without ConfigureAwait(false), unlike the other handlers, so the projection
            // below resumes on the captured context.
            var result  = await _entitlementsServiceFactory().GetEntitlements(domain);
            // Only the entitlement names are returned, in the order the service gives them.
            return result.Select(e => e.Name).ToArray( );
        }
    }
}
