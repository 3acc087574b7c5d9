/*
 * Logs in with a CT token by posting it as JSON to the tbws cookie login endpoint. The raw
 * response goes to a WebSSO response parser, which builds the session. The token is URL-decoded
 * once at construction, and that decoded value is both sent and given to the parser.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal class CtTokenAuthenticationStrategy : IAuthenticationStrategy
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IWebSsoResponseParser _webSsoResponseParser;
        private readonly string _ctToken;

        public CtTokenAuthenticationStrategy(IHttpClientFactory httpClientFactory,
            IWebSsoResponseParser webSsoResponseParser,
            string ctToken)
        {
            _httpClientFactory = httpClientFactory;
            _webSsoResponseParser = webSsoResponseParser;
            // Decoded here so every Authenticate call reuses the same value; e.g. abc%2B1 becomes
            // abc+1.
            _ctToken = System.Web.HttpUtility.UrlDecode(ctToken);
        }

        public async Task<ISession> Authenticate(LoginType loginType)
        {
            var cookieContainer = CookieExtensions.CreateContainer();
            // The DisableAutoRedirect option is passed, so a redirect reply is meant to reach the
            // parser unchanged.
            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry, RequestOption.DisableAutoRedirect, cookieContainer);
            IPostResponse response;
            try
            {
                response = await SendAuthenticationRequest(httpClient);
            }
            catch (Exception e)
            {
                // Only failures while sending map to a connectivity LoginException; errors from
                // the parser propagate as thrown.
                throw new LoginException("Exception while sending WebSSO request with CT token.", LoginErrorType.ConnectivityError, e);
            }

            return await _webSsoResponseParser.ParseCtTokenAuthenticationResponse(response, _ctToken, loginType);
        }

        private Task<IPostResponse> SendAuthenticationRequest(IHttpClientFacade client)
        {
            var url = new Uri("tbws/api/login/cookie", UriKind.Relative);
            return client.PostJsonAsync(url, _ctToken, HttpCompletionOption.ResponseHeadersRead);
        }
    }
}
