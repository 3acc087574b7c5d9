/*
 * Builds strategies that authenticate with a CT token string in place of user credentials, in a
 * web form and a direct form. Create hands the token, the HTTP client factory and a WebSSO
 * response parser from its delegate to a CtTokenAuthenticationStrategy. CreateDirect wraps the
 * token in a CtTokenDirectAuthenticator and reuses BasicAuthenticationDirectStrategy over the
 * WebSSO SAML service. Unlike the credential factory, neither method checks its token for null or
 * asks for an identity provider, and both return a strategy directly rather than a task.
 */
using System;
using System.Net;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    internal class CtTokenAuthenticationStrategyFactory : ICtTokenAuthenticationStrategyFactory
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly Func<IWebSsoResponseParser> _webSsoResponseParserFactory;
        private readonly IWebSsoSamlService _webSsoSamlService;
        private readonly Func<ISamlAssertionParser> _samlParserFactory;

        public CtTokenAuthenticationStrategyFactory(IHttpClientFactory httpClientFactory, Func<IWebSsoResponseParser> webSsoResponseParserFactory, Func<ISamlAssertionParser> samlParserFactory, IWebSsoSamlService webSsoSamlService)
        {
            _httpClientFactory = httpClientFactory;
            _webSsoResponseParserFactory = webSsoResponseParserFactory;
            _samlParserFactory = samlParserFactory;
            _webSsoSamlService = webSsoSamlService;
        }

        public IAuthenticationStrategy Create(string ctToken)
        {
            return new CtTokenAuthenticationStrategy(
                _httpClientFactory,
                _webSsoResponseParserFactory(),
                ctToken);
        }

        public IAuthenticationStrategy CreateDirect(string ctToken)
        {
            var authenticator = new CtTokenDirectAuthenticator(ctToken);
            // An empty NetworkCredential fills the strategy's credential slot; the token itself
            // travels inside the authenticator.
            return new BasicAuthenticationDirectStrategy(new NetworkCredential(),
                                                         _webSsoSamlService,
                                                         _samlParserFactory(),
                                                         authenticator);
        }
    }
}
