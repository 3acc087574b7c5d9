/*
 * Builds authentication strategies for several credential kinds, each offered in a web form and a
 * direct form. Every public method checks its inputs, makes a new authenticator for its kind and
 * hands it to one of two private builders. CreateStrategy waits for the identity provider selector
 * and then builds an AuthenticationStrategy with the HTTP client factory and a WebSSO response
 * parser. CreateDirectStrategy builds a BasicAuthenticationDirectStrategy over the WebSSO SAML
 * service and a SAML assertion parser without awaiting anything. Both parsers come from factory
 * delegates that are called once per strategy built, so no parser object is held by the factory
 * itself.
 */
using System;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    internal class AuthenticationStrategyFactory : IAuthenticationStrategyFactory
    {
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Called once for each web strategy built, so each strategy receives whatever instance
        /// that call returns.
        /// </summary>
        private readonly Func<IWebSsoResponseParser> _webSsoResponseParserFactory;
        private readonly IWebSsoSamlService _webSsoSamlService;
        /// <summary>
        /// Called once for each direct strategy built, for the same reason as the response parser
        /// delegate.
        /// </summary>
        private readonly Func<ISamlAssertionParser> _samlParserFactory;
        private readonly IIdentityProviderSelector _identityProviderSelector;

        /// <summary>
        /// Dependencies are stored without checks, so a null one only shows up when a strategy that
        /// uses it is built: a null selector fails in CreateStrategy, but direct strategies never
        /// touch it.
        /// </summary>
        public AuthenticationStrategyFactory(IHttpClientFactory httpClientFactory, Func<IWebSsoResponseParser> webSsoResponseParserFactory, Func<IWebSsoCookieAppender> webSsoCookieAppenderFactory, Func<ISamlAssertionParser> samlParserFactory, IWebSsoSamlService webSsoSamlService, IIdentityProviderSelector identityProviderSelector)
        {
            _httpClientFactory = httpClientFactory;
            _webSsoResponseParserFactory = webSsoResponseParserFactory;
            _samlParserFactory = samlParserFactory;
            _webSsoSamlService = webSsoSamlService;
            _identityProviderSelector = identityProviderSelector;
        }

        public Task<IAuthenticationStrategy> CreateBasicStrategy(NetworkCredential credentials)
        {
            // The check runs before the authenticator is made, so a rejected call builds nothing
            // and never reaches the identity provider lookup.
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new BasicAuthenticator();
            return CreateStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateBasicDirectStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new BasicDirectAuthenticator();
            return CreateDirectStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateDigipassStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new DigipassAuthenticator();
            return CreateStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateDigipassDirectStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new DigipassDirectAuthenticator();
            return CreateDirectStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateNORTENOStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new NORTENOAuthenticator();
            return CreateStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateNORTENODirectStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new NORTENODirectAuthenticator();
            return CreateDirectStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateSecurIdStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new SecurIdAuthenticator();
            return CreateStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateSecurIdDirectStrategy(NetworkCredential credentials)
        {
            Argument.RequireNotNull(credentials, "credentials");
            var authenticator = new SecureIdDirectAuthenticator();
            return CreateDirectStrategy(credentials, authenticator);
        }

        /// <summary>
        /// Credentials and the next token are checked, but secureIdState is passed through as
        /// given, so a null state reaches the authenticator unchanged.
        /// </summary>
        public Task<IAuthenticationStrategy> CreateNextTokenStrategy(NetworkCredential credentials, SecureString nextToken, string secureIdState)
        {
            Argument.RequireNotNull(credentials, "credentials");
            Argument.RequireNotNull(nextToken, "nextToken");
            var authenticator = new NextTokenAuthenticator(nextToken, secureIdState);
            return CreateStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateNextTokenDirectStrategy(NetworkCredential credentials, SecureString nextToken, string secureIdState)
        {
            Argument.RequireNotNull(credentials, "credentials");
            Argument.RequireNotNull(nextToken, "nextToken");
            var authenticator = new NextTokenDirectAuthenticator(nextToken, secureIdState);
            return CreateDirectStrategy(credentials, authenticator);
        }

        /// <summary>
        /// Same checks as the next token path: credentials and newPin must be present, while the
        /// state string is passed on unchecked.
        /// </summary>
        public Task<IAuthenticationStrategy> CreateNewPinStrategy(NetworkCredential credentials, SecureString newPin, string secureIdstate)
        {
            Argument.RequireNotNull(credentials, "credentials");
            Argument.RequireNotNull(newPin, "newPin");
            var authenticator = new NewPinAuthenticator(newPin, secureIdstate);
            return CreateStrategy(credentials, authenticator);
        }

        public Task<IAuthenticationStrategy> CreateNewPinDirectStrategy(NetworkCredential credentials, SecureString newPin, string secureIdState)
        {
            Argument.RequireNotNull(credentials, "credentials");
            Argument.RequireNotNull(newPin, "newPin");
            var authenticator = new NewPinDirectAuthenticator(newPin, secureIdState);
            return CreateDirectStrategy(credentials, authenticator);
        }

        /// <summary>
        /// Arguments are evaluated left to right, so the response parser delegate is called before
        /// the selector is awaited. If the selector's task faults, the returned task faults too and
        /// no strategy is built.
        /// </summary>
        private async Task<IAuthenticationStrategy> CreateStrategy(NetworkCredential credentials, IAuthenticator authenticator)
        {
            return new AuthenticationStrategy(
                _httpClientFactory,
                _webSsoResponseParserFactory(),
                credentials,
                authenticator,
                await _identityProviderSelector.GetIdentityProvider());
        }

        /// <summary>
        /// The direct path never consults the identity provider selector, so it works the same
        /// whichever provider would be assigned.
        /// </summary>
        private Task<IAuthenticationStrategy> CreateDirectStrategy(NetworkCredential credentials, IDirectAuthenticator authenticator)
        {
            IAuthenticationStrategy authenticationStrategy = new BasicAuthenticationDirectStrategy(
                                                                credentials, 
                                                                _webSsoSamlService, 
                                                                _samlParserFactory(),
                                                                authenticator);
            // The strategy is built synchronously and wrapped in an already completed task, so
            // callers can await both forms through one signature.
            return Task.FromResult(authenticationStrategy);
        }
    }
}
