/*
 * Posts a SAML assertion, as plain text, to one of two relative server endpoints and returns the
 * response body as a string. Both methods share one HTTP client, built on first use with
 * keep-alive disabled, a 20 second timeout and retry enabled. A non-success status throws from
 * EnsureSuccessStatusCode before the body is read, so callers get either the body or an exception.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public class SamlExchangeServiceClient : ISamlExchangeServiceClient
    {
        /// <summary>
        /// Lazy defers creating the client until the first request; every later call on this
        /// instance reuses the same client.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClientLazy;

        private IHttpClientFacade _httpClient => _httpClientLazy.Value;

        private readonly Uri _uri = new Uri("/tbws/api/sso/websso-to-cidp", UriKind.Relative);
        private readonly Uri _swapAssertionUri = new Uri("/tbws/api/cidp-login/swap-saml", UriKind.Relative);


        public SamlExchangeServiceClient(IHttpClientFactory httpClientFactory)
        {
            _httpClientLazy = new Lazy<IHttpClientFacade>(() =>
                httpClientFactory.Create(RequestOption.DisableKeepAlive,
                    RequestOption.TimeoutIs20Sec,
                    RequestOption.EnableRetry));
        }

        /// <summary>
        /// The SecureString is converted with ToPlainString, so the assertion travels as an
        /// ordinary string in the request body.
        /// </summary>
        public async Task<string> GetCidpSamlUrl(SecureString webSsoSaml)
        {
            var postResponse = await _httpClient.PostAsync(_uri, webSsoSaml.ToPlainString());
            postResponse.EnsureSuccessStatusCode();
            return await postResponse.ReadContentAsStringAsync();
        }

        public async Task<string> GetCidpSaml(SecureString webSsoSaml)
        {
            var postResponse = await _httpClient.PostAsync(_swapAssertionUri, webSsoSaml.ToPlainString());
            postResponse.EnsureSuccessStatusCode();
            return await postResponse.ReadContentAsStringAsync();
        }
    }
}
