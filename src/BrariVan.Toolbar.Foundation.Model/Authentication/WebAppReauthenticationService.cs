/*
 * Re-authenticates running web apps when a new SAML arrives, and gets authenticated URIs from the
 * web-app authentication client. A SAML triggers re-authentication only when the SAML manager
 * accepts it as new, so a repeated value is ignored.
 */
using System;
using System.Threading;
using Common.Logging;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    internal class WebAppReauthenticationService : IWebAppReauthenticationService
    {
        private static readonly ILog Log = LogManager.GetLogger<WebAppReauthenticationService>();
        private readonly ISamlManagerService _samlManagerService;
        private readonly IWebAppAuthenticationServiceClient _webAppAuthenticationServiceClient;
        private readonly IRunningApplicationService _runningApplicationService;

        public WebAppReauthenticationService(ISamlManagerService samlManagerService,
            IWebAppAuthenticationServiceClient webAppAuthenticationServiceClient,
            IRunningApplicationService runningApplicationService
            )
        {
            _samlManagerService = samlManagerService;
            _webAppAuthenticationServiceClient = webAppAuthenticationServiceClient;
            _runningApplicationService = runningApplicationService;
        }

        /// <summary>
        /// A null or empty SAML is logged and ignored. Otherwise AddSaml decides: true means a new
        /// value, so the running web apps are asked to reauthenticate; false means the value was
        /// already cached.
        /// </summary>
        public async Task ReauthenticateWebAppsWithNewSaml(string saml)
        {
            if (string.IsNullOrEmpty(saml))
            {
                Log.Info("Saml is empty. Reauthentication not applied");
                return;
            }

            if(_samlManagerService.AddSaml(saml))
            {
                Log.Info("New saml received. Reauthenticating web apps.");
                await _runningApplicationService.ReauthenticateWebApps();
            }
            else
            {
                Log.Info("Saml already exists in cache. Reauthentication not applied.");
            }
            
        }

        /// <summary>
        /// Passes false as the client's fourth argument and CancellationToken.None, so callers
        /// cannot cancel the request.
        /// </summary>
        public Task<string> GetAuthenticatedUri(string uri, string key, TimeSpan? sessionTimeout) => _webAppAuthenticationServiceClient.GetAuthenticatedUriAsync(uri, key, sessionTimeout, false, CancellationToken.None);
    }
}
