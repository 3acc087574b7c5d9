/*
 * Builds a WebBrowserHostAuthenticator for each browser engine. It holds the shared toolbar
 * services once and combines them with the engine descriptor and cookie-fetch delegate given to
 * each Create call. Each call returns a new instance, so cookie prefetch state and the set of
 * authenticated apps belong to one authenticator and are not shared between engines.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.WebApps
{
    internal class WebBrowserHostAuthenticatorFactory : IWebBrowserHostAuthenticatorFactory
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebAppAuthenticationServiceClient _webAppAuthenticationServiceClient;
        private readonly IBrowserAuthenticationSettingsProvider _authenticationSettingsProvider;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
        private readonly IAppsCache _appsCache;

        public WebBrowserHostAuthenticatorFactory(
            IToolbarContext toolbarContext,
            IWebAppAuthenticationServiceClient webAppAuthenticationServiceClient,
            IAuthenticationServiceClient authenticationServiceClient,
            IBrowserAuthenticationSettingsProvider authenticationSettingsProvider,
            IRunningApplicationRepository runningApplicationRepository,
            IPersonalFeatureFlagManager personalFeatureFlagManager,
            IAppsCache appsCache)
        {
            _toolbarContext = toolbarContext;
            _webAppAuthenticationServiceClient = webAppAuthenticationServiceClient;
            _authenticationSettingsProvider = authenticationSettingsProvider;
            _runningApplicationRepository = runningApplicationRepository;
            _personalFeatureFlagManager = personalFeatureFlagManager;
            _appsCache = appsCache;
        }

        /// <summary>
        /// Each new instance subscribes to toolbar and running-application events in its
        /// constructor, so the caller owns it and disposes it to detach the toolbar handlers.
        /// </summary>
        public IWebBrowserHostAuthenticator Create(BrowserEngineDescriptor browserEngineDescriptor,
            Func<string, CancellationToken, Task<SecureString>> authenticationMethod)
        {
            return new WebBrowserHostAuthenticator(browserEngineDescriptor, authenticationMethod, _toolbarContext, _webAppAuthenticationServiceClient, _authenticationSettingsProvider, _runningApplicationRepository, _personalFeatureFlagManager, _appsCache);
        }
    }
}
