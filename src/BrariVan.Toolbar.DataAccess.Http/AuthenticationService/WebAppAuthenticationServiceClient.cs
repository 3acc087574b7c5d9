/*
 * Obtains signed-in launch URLs for web applications by posting a SAML assertion, with the app URI
 * and app key, to server endpoints, and returns the plain app URI when a step fails. The public
 * methods get the assertion from the SAML manager, which chooses it by session timeout, then call
 * MakeAuthenticationRequestSafe. That method retries the POST under a Polly policy and returns the
 * response body as text. GetAuthenticatedUriBySaml can fall back to the separate WebSSO SAML
 * service when the primary request fails. The HTTP client is created lazily once and shared by all
 * calls, with keep-alive, a 40 second timeout and its own retry turned off.
 */
using System;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

using Common.Logging;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    internal class WebAppAuthenticationServiceClient : IWebAppAuthenticationServiceClient
    {
        private readonly ISamlManagerService _samlManagerService;
        /// <summary>
        /// Client-level retry is disabled, and each request is instead wrapped in the retry policy
        /// inside MakeAuthenticationRequestSafe.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly IWebSsoSamlService _webSsoSamlService;
        private readonly IToolbarContext _toolbarContext;

        private static readonly ILog Log = LogManager.GetLogger<WebAppAuthenticationServiceClient>();

        public WebAppAuthenticationServiceClient(
            IHttpClientFactory httpClientFactory,
            ISamlManagerService samlManagerService,
            IWebSsoSamlService webSsoSamlService,
            IToolbarContext toolbarContext)
        {
            _samlManagerService = samlManagerService;
            _webSsoSamlService = webSsoSamlService;
            _toolbarContext = toolbarContext;

            _httpClient = new Lazy<IHttpClientFacade>(() =>
                httpClientFactory.Create(RequestOption.EnableKeepAlive,
                    RequestOption.TimeoutIs40Sec,
                    RequestOption.DisableRetry));
        }

        /// <summary>
        /// Every failure returns appUri unchanged, including ResolveSaml throwing when there is no
        /// session and a cancellation rethrown by GetAuthenticatedUriBySaml.
        /// </summary>
        public async Task<string> GetAuthenticatedUriAsync(string appUri, string appKey, TimeSpan? appSessionTimeout,
            bool useCidp, CancellationToken cancellationToken)
        {
            try
            {
                var samlAssertion = _samlManagerService.ResolveSaml(appSessionTimeout);
                return
                    await GetAuthenticatedUriBySaml(appUri, appKey, samlAssertion, useCidp, cancellationToken);
            }
            catch (Exception ex)
            {
                Log.Info("Error during authentication of web application.", ex);
                return appUri;
            }
        }

        /// <summary>
        /// Tries the primary endpoint first, then the WebSSO fallback when that is allowed;
        /// whatever URL is produced is returned, and any error that reaches the outer catch yields
        /// appUri.
        /// </summary>
        public async Task<string> GetAuthenticatedUriBySaml(string appUri, string appKey, SecureString samlAssertion,
            bool useCidp, CancellationToken cancellationToken)
        {
            try
            {
                Log.InfoFormat($"Requesting authentication url for '{appUri}', (use CIDP: {useCidp})");
                var samlAssertionString = samlAssertion.ToPlainString();
                string authenticatedUri = null;
                var tryFallback = false;
                try
                {
                    authenticatedUri = await GetAuthenticatedUri(appUri, appKey, samlAssertionString, useCidp, cancellationToken);

                    Uri authenticatedUrl;
                    // Only strings that Uri.TryCreate cannot parse at all are rejected; the
                    // UriFormatException then reaches the general catch below and is handled like
                    // any other request failure, so it can trigger the fallback.
                    if (!Uri.TryCreate(authenticatedUri, UriKind.RelativeOrAbsolute, out authenticatedUrl))
                    {
                        throw new UriFormatException($"Authenticated uri '{authenticatedUri}' is not correct");
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.InfoFormat("Authentication canceled");
                    throw;
                }
                catch (Exception exUri)
                {
                    // With fallback disabled in the context, or when CIDP is in use, the error is
                    // rethrown to the outer catch and appUri is returned.
                    if (_toolbarContext.DisableAuthFallback)
                    {
                        throw;
                    }

                    if (useCidp)
                    {
                        throw;
                    }

                    Log.Info("Error during authentication of web application. Trying fallback service", exUri);
                    tryFallback = true;
                }

                if (tryFallback)
                {
                    // Errors from the fallback also land in the outer catch and give appUri; its
                    // result is not checked with Uri.TryCreate.
                    authenticatedUri =  await GetAuthenticatedUriFallback(appUri, samlAssertionString, cancellationToken); 
                }

                Log.InfoFormat("Successfully authenticated web application, authenticated url is {0}", authenticatedUri);
                return authenticatedUri;
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                Log.InfoFormat("Authentication canceled");
                throw;
            }
            catch (Exception ex)
            {
                Log.Info("Error during authentication of web application.", ex);
                return appUri;
            }
        }

        public async Task<string> GetExclusiveLaunchUri(string appUri, string appKey, TimeSpan? appSessionTimeout, bool useCidp,
            CancellationToken cancellationToken)
        {
            try
            {
                // Same base paths as AuthenticatorBase.GetBaseUri; for CIDP the request goes to
                // "tbws/api/cidp-login/exclusiveLaunch".
                var baseUri = useCidp ? "tbws/api/cidp-login" : "tbws/api/login";
                Log.InfoFormat($"Requesting exclusive launch url for '{appUri}' (Use CIDP: {useCidp})");

                var requestUri = new Uri($"{baseUri}/exclusiveLaunch", UriKind.Relative);

                var samlAssertion = _samlManagerService.ResolveSaml(appSessionTimeout);
                var resolvedSaml = samlAssertion.ToPlainString();
                var getUrlData = new GetAuthenticatedUrlDto(appUri, resolvedSaml, appKey);

                var url = await MakeAuthenticationRequestSafe(cancellationToken, requestUri, getUrlData);

                Log.InfoFormat("Successfully got exclusive launch url - {0}", url);

                return url;
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                Log.InfoFormat("Getting exclusive launch url canceled");
                throw;
            }
            catch (Exception ex)
            {
                // Logged at error level with the app key, whereas the other methods log their
                // failures at info level.
                Log.Error("Error during getting exclusive launch url of web application - " + appKey, ex);
                return appUri;
            }
        }

        public async Task<string> GetShortAuthenticatedUri(string appUri, string appKey, TimeSpan? appSessionTimeout,
            CancellationToken cancellationToken)
        {
            try
            {
                
                // Always uses the same sso path; this method takes no CIDP option.
                var requestUri = new Uri("tbws/api/sso/short-gbsu", UriKind.Relative);

                var samlAssertion = _samlManagerService.ResolveSaml(appSessionTimeout);
                var resolvedSaml = samlAssertion.ToPlainString();
                var getUrlData = new GetAuthenticatedUrlDto(appUri, resolvedSaml, appKey);

                return await MakeAuthenticationRequestSafe(cancellationToken, requestUri, getUrlData);
            }
            catch (Exception ex)
            {
                Log.Info("Error during authentication of web application with short GBSU.", ex);
                return appUri;
            }
        }

        #region Implementation

        private async Task<string> GetAuthenticatedUri(string appUri, string appKey, string samlAssertion,
            bool useCidp, CancellationToken cancellationToken)
        {
            var baseUri = useCidp ? "tbws/api/cidp-login" : "tbws/api/login";
            var requestUri = new Uri($"{baseUri}/browser-sso-url", UriKind.Relative);

            var getUrlData = new GetAuthenticatedUrlDto(appUri, samlAssertion, appKey);

            var authenticatedUri = await MakeAuthenticationRequestSafe(cancellationToken, requestUri, getUrlData);
            
            return authenticatedUri;
        }

        /// <summary>
        /// Policy.Handle&lt;Exception&gt; makes every exception, including a non-success status
        /// thrown by EnsureSuccessStatusCode, eligible for the retry policy that RetryAndLogAsync
        /// builds. The body is returned raw, with no trimming or JSON decoding, and each attempt
        /// disposes its own response and stream.
        /// </summary>
        private async Task<string> MakeAuthenticationRequestSafe(CancellationToken cancellationToken, Uri requestUri, GetAuthenticatedUrlDto request)
        {
            return await Policy.Handle<Exception>()
                .RetryAndLogAsync(Log)
                .ExecuteAsync(async () =>
                {
                    using (var responseMessage = await _httpClient.Value.PostAsJsonSecurely(requestUri, request, cancellationToken).ConfigureAwait(false))
                    {
                        responseMessage.EnsureSuccessStatusCode();
                        using (var stream = await responseMessage.ReadContentAsStreamAsync().ConfigureAwait(false))
                        using (var sr = new StreamReader(stream))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                });
        }

        /// <summary>
        /// Takes only the assertion and app URI; the app key is not sent on this path.
        /// </summary>
        private async Task<string> GetAuthenticatedUriFallback(string appUri, string samlAssertion, CancellationToken cancellationToken)
        {
            Log.InfoFormat("Requesting websso-saml service: GetBrowserSSOUrl(<saml>, '{0}')", appUri);
            
            var webSsoUri  = await TaskHelper.RunOnThreadPool(() => _webSsoSamlService.GetBrowserSSOUrl(samlAssertion, appUri), cancellationToken);

            Log.InfoFormat("Response from websso-saml service: '{0}'", webSsoUri);

            return webSsoUri;
        }

        #endregion
    }
}
