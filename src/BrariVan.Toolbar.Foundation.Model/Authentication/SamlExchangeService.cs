/*
 * Exchanges one SAML assertion for the other kind. For the CIDP assertion, a per-user feature flag
 * picks between a direct service call and a browser flow. The browser flow opens a
 * service-supplied URL in a cached Chromium host and reads a cookie. The reverse direction is not
 * exchanged at all: the CIDP assertion is handed back as the WebSSO one.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    [ManualRegistration]
    public class SamlExchangeService : ISamlExchangeService
    {
        private static readonly ILog Log = LogManager.GetLogger<SamlExchangeService>();

        /// <summary>
        /// A regular expression passed to NavigateAndReadCookie as the URL pattern. The leading and
        /// trailing .* let the path appear anywhere in the URL.
        /// </summary>
        private const string EndingUrlRegex = ".*/tbws/api/sso/token-to-saml.*";
        private readonly IWebBrowserHostCache _webBrowserHostCache;
        private readonly ISamlExchangeServiceClient _samlExchangeServiceClient;
        private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;

        public SamlExchangeService(
            IWebBrowserHostCache webBrowserHostCache,
            ISamlExchangeServiceClient samlExchangeServiceClient,
            IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory,
            IToolbarContext toolbarContext,
            IPersonalFeatureFlagManager personalFeatureFlagManager)
        {
            _webBrowserHostCache = webBrowserHostCache;
            _samlExchangeServiceClient = samlExchangeServiceClient;
            _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
            _toolbarContext = toolbarContext;
            _personalFeatureFlagManager = personalFeatureFlagManager;
        }

        public async Task<SecureString> GetCidpSaml(SecureString webSsoSaml, CancellationToken cancellationToken)
        {
            // The flag defaults to false, so when no value is set the browser flow is used.
            var swapAssertionFlagValue = await _personalFeatureFlagManager.GetFlagValueAsync("toolbar.use_cidp_swap_assertion", defaultValue: false);
            Log.Info($"The flag '{"toolbar.use_cidp_swap_assertion"}' is {swapAssertionFlagValue}");

            if(swapAssertionFlagValue)
            {
                return await GetCidpSaml_SwapAssertion(webSsoSaml, cancellationToken);
            }
            else
            {
                return await GetCidpSaml_Browser(webSsoSaml, cancellationToken);
            }
        }

        /// <summary>
        /// Fetching the start URL and getting the browser host run in parallel. Only the host call
        /// gets the token, so the start URL request is not cancelled by it.
        /// </summary>
        public async Task<SecureString> GetCidpSaml_Browser(SecureString webSsoSaml, CancellationToken cancellationToken)
        {
            Log.Info("Getting CIDP SAML via invisible browser");
            var startingUrlTask = _samlExchangeServiceClient.GetCidpSamlUrl(webSsoSaml);

            var hostTask = _webBrowserHostCache.GetHost(
                _browserEngineDescriptorsFactory.DefaultChromium, new Progress<IProgressStatus>(), cancellationToken);

            // WhenAll throws if either task fails; the two awaits after it only unwrap results
            // that are already complete.
            await Task.WhenAll(startingUrlTask, hostTask);

            var startingUrl = await startingUrlTask;
            var host = await hostTask;

            // Navigates from the start URL and reads the cookie named saml once a URL matching
            // EndingUrlRegex is reached.
            var cidpSaml = await host.NavigateAndReadCookie(startingUrl, EndingUrlRegex, "saml", true, cancellationToken);

            // Deletes the act and ret cookies for the toolbar server from the host, which comes
            // from a cache and can be reused. Both deletes run at once, and a failure is only
            // logged, so it does not stop the SAML from being returned.
            await Task.WhenAll(
                TaskHelper.LogAndIgnoreExceptions(host.DeleteCookie(_toolbarContext.Location.ToolbarServerUri.AbsoluteUri, "act"),
                Log,
                "Error deleting 'act' cookie for '_toolbarContext.Location.ToolbarServerUri.AbsoluteUri'"),
                TaskHelper.LogAndIgnoreExceptions(host.DeleteCookie(_toolbarContext.Location.ToolbarServerUri.AbsoluteUri, "ret"),
                Log,
                "Error deleting 'ret' cookie for '_toolbarContext.Location.ToolbarServerUri.AbsoluteUri'"));

            return cidpSaml;
        }

        public async Task<SecureString> GetCidpSaml_SwapAssertion(SecureString webSsoSaml, CancellationToken cancellationToken)
        {
            Log.Info("Getting CIDP SAML via Swap Assertion endpoint");

            // Receives the assertion as a plain string and wraps it in a SecureString before
            // returning; the token is not passed to the client.
            var unsecureCidpSaml = await _samlExchangeServiceClient.GetCidpSaml(webSsoSaml);

            return unsecureCidpSaml.ToSecureString();
        }

        /// <summary>
        /// Returns the same SecureString instance it was given, as an already completed task; the
        /// token is unused.
        /// </summary>
        public Task<SecureString> GetWebSsoSaml(SecureString cidpSaml, CancellationToken cancellationToken)
        {
            Log.Info("Getting WebSSO SAML");
            Log.Warn("Getting WebSSO SAML by CIDP SAML is not supported. Will use CIDP SAML in place of WebSSO SAML.");

            return Task.FromResult(cidpSaml);
        }

    }
}
