/*
 * Runs one credential login and turns the server's reply into a session, converting some outcomes
 * into a forced web login. Authenticate builds a fresh HTTP client for each call, with its own
 * cookie container, keep-alive, a 40 second timeout, retry and no automatic redirects. It lets the
 * injected authenticator send the request for the configured identity provider, then has the
 * WebSSO response parser build the session. Any exception while sending becomes a LoginException
 * of type ConnectivityError. A session flagged for Digipass migration, or an expired password
 * outside the change-old-password flow, becomes a ForceWebLoginException carrying the
 * change-password command and the user's credentials.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;

using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal sealed class AuthenticationStrategy : IAuthenticationStrategy
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IWebSsoResponseParser _webSsoResponseParser;
        private readonly NetworkCredential _credentials;
        private readonly IAuthenticator _authenticator;
        private readonly IdentityProviderType _identityProvider;

        public AuthenticationStrategy(
            IHttpClientFactory httpClientFactory,
            IWebSsoResponseParser webSsoResponseParser,
            NetworkCredential credentials,
            IAuthenticator authenticator,
            IdentityProviderType identityProvider)
        {
            _httpClientFactory = httpClientFactory;
            _webSsoResponseParser = webSsoResponseParser;
            _credentials = credentials;
            _authenticator = authenticator;
            _identityProvider = identityProvider;
        }

        private static readonly ILog Log = LogManager.GetLogger<AuthenticationStrategy>();

        #region IAuthenticationStrategy

        public async Task<ISession> Authenticate(LoginType loginType)
        {
            // A new container on every call keeps cookies from one login attempt apart from those
            // of any other attempt.
            var cookieContainer = CookieExtensions.CreateContainer();

            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive,
                RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry, RequestOption.DisableAutoRedirect,
                cookieContainer);

            var authenticatorName = _authenticator.GetType().Name;
            IGetResponse getResponse;
            try
            {
                Log.InfoFormat("Authenticating by {0}", authenticatorName);
                getResponse = await _authenticator.Authenticate(_credentials, httpClient, _identityProvider);                
            }
            catch (Exception ex)
            {
                // Catches every exception type, cancellation included, so the caller sees one
                // error type with the original as inner exception.
                throw new LoginException("Exception while sending WebSSO authentication request by " + authenticatorName,
                    LoginErrorType.ConnectivityError, ex);
            }

            try
            {
                var session = await _webSsoResponseParser.ParseBasicAuthenticationResponse(getResponse, loginType, _identityProvider);

                // The parser did return a session, but the user is still sent to the web
                // change-password flow instead of receiving it.
                if (session.IsDigipassMigration)
                {
                    throw new ForceWebLoginException(ForceWebLoginCommand.ChangePassword, _credentials.UserName, _credentials.Password);
                }

                return session;
            }
            catch (LoginException loginException)
            {
                // During a ChangeOldPassword login an expired password is rethrown unchanged, so
                // that flow sees the original error; every other LoginException is rethrown as-is
                // with its stack trace kept.
                if (loginException.ErrorType == LoginErrorType.PasswordExpired && loginType != LoginType.ChangeOldPassword)
                {
                    throw new ForceWebLoginException(ForceWebLoginCommand.ChangePassword, _credentials.UserName, _credentials.Password);
                }
                throw;
            }
        }

        #endregion
    }
}
