/*
 * Fetches the CTSESSION cookie value from the toolbar server's getCTSession endpoint. When a SAML
 * assertion is given, its WebSSO cookies are placed in a fresh cookie container and the request
 * URL is replaced by an authenticated one from the web app authentication service. Without an
 * assertion, the plain relative URL is requested with no extra cookies. The same container is
 * handed to the HTTP client, so the cookie the server sets lands there. After a success status
 * check it is read back from the container and URL-decoded.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Security;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal sealed class CtSessionCookieGetter : ICtSessionCookieGetter
    {
        private static readonly ILog Log = LogManager.GetLogger<CtSessionCookieGetter>();
        private const string GetCTSessionRelativeUrl = "/appmarket/auth_res/getCTSession";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebAppAuthenticationServiceClient _authenticationServiceClient;
        private readonly IWebSsoCookieAppender _webSsoCookieAppender;

        public CtSessionCookieGetter(IHttpClientFactory httpClientFactory,
            IToolbarContext toolbarContext,
            IWebAppAuthenticationServiceClient authenticationServiceClient,
            IWebSsoCookieAppender webSsoCookieAppender)
        {
            _httpClientFactory = httpClientFactory;
            _toolbarContext = toolbarContext;
            _authenticationServiceClient = authenticationServiceClient;
            _webSsoCookieAppender = webSsoCookieAppender;
        }

        public Task<string> GetCtSessionCookie()
        {
            // SAML is taken from the session only when the context reports a SAML login; otherwise
            // null is passed and the request goes out without WebSSO cookies.
            var samlAssertion = _toolbarContext.AuthenticatedWithSaml ? _toolbarContext.Session.SamlAssertion : null;
            return GetCtSessionCookie(samlAssertion, CancellationToken.None);
        }

        public async Task<string> GetCtSessionCookie(System.Security.SecureString samlAssertion, CancellationToken cancellationToken)
        {
            // This container must be the one given to the client below, because the cookie is
            // later read from it rather than from response headers.
            var cookieContainer = CookieExtensions.CreateContainer();
            if (samlAssertion != null)
            {
                _webSsoCookieAppender.AppendToDefaultUrls(samlAssertion.ToPlainString(), cookieContainer);
            }

            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry, overrideCookieContainer: cookieContainer);
            IGetResponse response;
            try
            {

                Uri url = new Uri(GetCTSessionRelativeUrl, UriKind.Relative);
                if (samlAssertion != null)
                {
                    var uri = new Uri(this._toolbarContext.Location.ToolbarServerUri, GetCTSessionRelativeUrl);
                    // The authenticated URI is parsed as relative or absolute, so it may replace
                    // the server-relative path entirely.
                    url = new Uri(await _authenticationServiceClient.GetAuthenticatedUriBySaml(uri.ToString(), null, samlAssertion, false, cancellationToken), UriKind.RelativeOrAbsolute);
                }

                Log.InfoFormat("Sending request to getCTSession");

                response = await httpClient.GetAsync(url, cancellationToken);
            }
            catch (Exception e)
            {
                // Any failure in this block surfaces as InvalidOperationException with the cause
                // as inner exception, including cancellation and errors from the SAML URL lookup.
                throw new InvalidOperationException("Exception while sending CT token request.", e);
            }
            
            // A non-success status or a missing cookie throws inside the parser; otherwise the
            // value is decoded, e.g. a%3Db becomes a=b.
            return System.Web.HttpUtility.UrlDecode(ParseCtTokenResponseMessage(cookieContainer, response));
        }

        private string ParseCtTokenResponseMessage(CookieContainer cookieContainer,
            IGetResponse getResponse)
        {
            if (!getResponse.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Received an invalid response from server when trying to retrieve CTSESSION, status code was {getResponse.StatusCode}");
            }

            Log.InfoFormat("Received getCTSession response with success status code");

            // The lookup is keyed by the response's request URI, so only cookies the container
            // matches to that URI's host and path are visible.
            var ctSessionCookie = cookieContainer.GetCookies(getResponse.RequestUri)["CTSESSION"];
            if (ctSessionCookie == null)
            {
                throw new InvalidOperationException("Failed to extract CTSESSION cookie from the response provided by the server.");
            }

            return ctSessionCookie.Value;
        }
    }
}
