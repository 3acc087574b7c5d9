/*
 * Answers requests for an authenticated URI for a web app by choosing which identity provider
 * applies and passing that choice to the authentication client. The app is looked up in the apps
 * cache. If it is found, its CidpSupported flag decides; if not, the current session's identity
 * provider is compared with IdentityProviderType.CIDP. The URI the client returns is sent back
 * unchanged.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using static Generated.BrariVan.WebAppAuthenticationService;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// Plexus Api implementation for Toolbar's WebAppAuthenticationService <see cref="IWebAppAuthenticationServiceExposedImplementation"/>.
    /// </summary>
    internal class WebAppAuthenticationServiceImpl : IWebAppAuthenticationServiceImpl,
        IGetAuthenticatedUriImpl
    {
        /// <summary>
        /// Performs the actual URI request; this class only decides the identity-provider flag
        /// passed to it.
        /// </summary>
        private readonly IWebAppAuthenticationServiceClient _webAppAuthenticationServiceClient;
        private readonly Applications.Contracts.MyApps.IAppsCache _appsCache;
        private readonly IToolbarContext _toolbarContext;
        
        private static readonly ILog Log = LogManager.GetLogger<WebAppAuthenticationServiceImpl>();


        public WebAppAuthenticationServiceImpl(IWebAppAuthenticationServiceClient webAppAuthenticationServiceClient, Applications.Contracts.MyApps.IAppsCache appsCache, IToolbarContext toolbarContext)
        {
            _webAppAuthenticationServiceClient = webAppAuthenticationServiceClient;
            _appsCache = appsCache;
            _toolbarContext = toolbarContext;
        }

        public async Task<GetAuthenticatedUriResponse> GetAuthenticatedUri(GetAuthenticatedUriRequest request, MethodCallContext context)
        {
            Log.Info($"GetAuthenticatedUri request received. AppKey: '{request.AppKey}', AppUri: '{request.AppUri}'");
            
            Applications.Contracts.IToolbarApp app = null;
            // A cache failure is logged and treated like a missing app, so the request still falls
            // back to the session instead of failing.
            try
            {
                app = _appsCache.GetApp(request.AppKey);
            }
            catch (System.Exception e)
            {
                Log.Error($"Error getting app by app key '{request.AppKey}'", e);
            }
            
            bool isCidpApp;
            if (app == null)
            {
                //might happen when we request for logout action
                Log.Warn($"Could not find app '{request.AppKey}'. Can't determine identity provider for the request, will default to main session's identity provider: {_toolbarContext.Session?.IdentityProvider}");
                var identityProviderType = _toolbarContext.Session?.IdentityProvider;
                // With no session the null-conditional yields null, which is not equal to CIDP, so
                // isCidpApp becomes false.
                isCidpApp = identityProviderType == IdentityProviderType.CIDP;
            }
            else
            {
                Log.Info($"App '{request.AppKey}' found. 'This is CIDP App' flag is '{app.CidpSupported}'. Will use corresponding identity provider for the request.");
                isCidpApp = app.CidpSupported;
            }
            
            // The call's cancellation token is passed through to the client, and an exception from
            // it faults the returned task.
            var uri = await _webAppAuthenticationServiceClient
                .GetAuthenticatedUriAsync(request.AppUri, request.AppKey, null, isCidpApp, context.CancellationToken);

            return new GetAuthenticatedUriResponse
            {
                AuthenticatedUri = uri
            };
        }
    }
}
