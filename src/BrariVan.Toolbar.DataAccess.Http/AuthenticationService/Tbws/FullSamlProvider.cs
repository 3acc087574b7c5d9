/*
 * Fetches a full SAML response from the tbws full-login endpoint using a CT token. The token is
 * either given directly or first obtained from the CTSESSION cookie getter using a SAML assertion.
 * Both entry points return null without any request when the toolbar.enable_full_saml flag is off.
 * The internal path also returns null for a null token or an exception during the POST, and logs
 * that the common SAML will be used instead, so callers must treat null as a fallback signal.
 */
using System;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    [ManualRegistration]
    internal class FullSamlProvider : IFullSamlProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<FullSamlProvider>();

        private readonly ICtSessionCookieGetter _ctSessionCookieGetter;
        private readonly IPublicFeatureFlagManager _featureFlagManager;
        private readonly IHttpClientFactory _httpClientFactory;

        public FullSamlProvider(ICtSessionCookieGetter ctSessionCookieGetter, IPublicFeatureFlagManager featureFlagManager, IHttpClientFactory httpClientFactory)
        {
            _ctSessionCookieGetter = ctSessionCookieGetter;
            _featureFlagManager = featureFlagManager;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<IPostResponse> GetFullSamlBySaml(SecureString samlAssertion, CancellationToken cancellationToken)
        {
            if (Disabled())
            {
                return null;
            }

            // Exceptions from the cookie getter happen outside the try below, so they propagate
            // instead of becoming null.
            string ctToken = await _ctSessionCookieGetter.GetCtSessionCookie(samlAssertion, cancellationToken);
            return await GetFullSamlInternal(ctToken, cancellationToken);
        }

        public async Task<IPostResponse> GetFullSamlByCtToken(string ctToken, CancellationToken cancellationToken)
        {
            if (Disabled())
            {
                return null;
            }

            return await GetFullSamlInternal(ctToken, cancellationToken);
        }

        private async Task<IPostResponse> GetFullSamlInternal(string ctToken, CancellationToken cancellationToken)
        {
            if (ctToken == null)
            {
                Log.Warn("ctToken is empty, can't get full saml. Use common saml as full saml, linked logins ignored.");
                return null;
            }

            var cookieContainer = CookieExtensions.CreateContainer();
            // A fresh container per call keeps cookies from other requests out of this one.
            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry, RequestOption.DisableAutoRedirect, cookieContainer);
            
            try
            {
                // A non-success status is returned as-is; only thrown exceptions are turned into
                // null.
                return await SendAuthenticationRequest(httpClient, ctToken, cancellationToken);
            }
            catch (Exception e)
            {
                Log.Warn("Exception while get full saml. Use common saml as full saml, linked logins ignored.", e);
                return null;
            }
        }

        private bool Disabled()
        {
            // The flag is read on each call with false as the fallback value passed in, so the
            // feature stays off unless the manager yields true.
            var enabled = _featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.enable_full_saml", false);
            Log.Debug($"Enable full saml: {enabled}");
            return !enabled;
        }

        private static Task<IPostResponse> SendAuthenticationRequest(IHttpClientFacade client, string ctToken, CancellationToken cancellationToken)
        {
            var url = new Uri("tbws/api/full-login/cookie", UriKind.Relative);
            return client.PostJsonAsync(url, ctToken, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }
    }
}
