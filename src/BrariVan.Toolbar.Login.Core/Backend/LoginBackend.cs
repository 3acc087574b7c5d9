/*
 * Logs a user in with a password, a Digipass code or a NORTENO code, and returns either a session
 * or an error type. Each public method picks an authenticator, wraps the username and secret in a
 * NetworkCredential, and passes both to one private Login routine. Login builds a cookie-backed
 * HTTP client and asks the selector for the current identity provider. It then lets the
 * authenticator run the HTTP exchange and has the web SSO parser turn the response into a session.
 * Instances hold only the three injected collaborators and a static logger, so concurrent attempts
 * share no request state.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using HttpClientFactory = BrariVan.Toolbar.DataAccess.Http.Infrastructure.HttpClientFactory;

namespace BrariVan.Toolbar.Login.Core.Backend
{
    /// <summary>
    /// In LoginBackend, every method resolves to a LoginAttemptResult that carries a Session on
    /// success or an ErrorType when the parser rejects the response.
    /// </summary>
    public interface ILoginBackend
    {
        Task<LoginAttemptResult> LoginPassword(string username, string password,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<LoginAttemptResult> LoginDigipass(string username, string otp,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<LoginAttemptResult> LoginNortenoOtp(string username, string otp,
            CancellationToken cancellationToken = default(CancellationToken));
    }

    public class LoginBackend : ILoginBackend
    {
        /// <summary>
        /// Static, so one logger is shared by every LoginBackend instance.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<LoginBackend>();

        /// <summary>
        /// The constructor does not null-check these; a missing dependency only fails when Login
        /// first uses it.
        /// </summary>
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IWebSsoResponseParser _webSsoResponseParser;
        private readonly IIdentityProviderSelector _identityProviderSelector;

        public LoginBackend(
            IHttpClientFactory httpClientFactory,
            IWebSsoResponseParser webSsoResponseParser,
            IIdentityProviderSelector identityProviderSelector)
        {
            _httpClientFactory = httpClientFactory;
            _webSsoResponseParser = webSsoResponseParser;
            _identityProviderSelector = identityProviderSelector;
        }

        /// <summary>
        /// Password, Digipass and NORTENO logins all share Login below; they differ only in the
        /// authenticator and the login type.
        /// </summary>
        public async Task<LoginAttemptResult> LoginPassword(string username,
            string password,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The password travels unchanged as the credential's password.
            IAuthenticator authenticator = new BasicAuthenticator();
            var credential = new NetworkCredential(username, password);

            return await Login(authenticator, credential, cancellationToken, LoginType.Password);
        }

        public async Task<LoginAttemptResult> LoginDigipass(string username,
            string otp,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IAuthenticator authenticator = new DigipassAuthenticator();
            // The one-time code takes the password slot of the credential; the Digipass
            // authenticator decides how it is sent.
            var credential = new NetworkCredential(username, otp);

            return await Login(authenticator, credential, cancellationToken,LoginType.Digipass);
        }

        public async Task<LoginAttemptResult> LoginNortenoOtp(string username,
            string otp,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IAuthenticator authenticator = new NORTENOAuthenticator();
            // The NORTENO code also goes in the password slot, as in LoginDigipass.
            var credential = new NetworkCredential(username, otp);

            return await Login(authenticator, credential, cancellationToken, LoginType.NorteNo);
        }

        /// <summary>
        /// Creates a new cookie container and HTTP client for each attempt, so no cookies carry
        /// over between attempts.
        /// </summary>
        private async Task<LoginAttemptResult> Login(IAuthenticator authenticator,
            NetworkCredential networkCredential,
            CancellationToken cancellationToken,
            LoginType loginType)
        {
            // Logs only the authenticator's type name, never the credential.
            Log.Debug($"Executing login with authenticator: {authenticator.GetType().Name}");

            // The container is handed to the factory below, so cookies set during this exchange
            // stay within this attempt.
            var cookieContainer = BrariVan.Toolbar.Foundation.CookieExtensions.CreateContainer();

            // Auto-redirect is disabled, so the authenticator and parser see redirect responses
            // directly.
            var httpClient = _httpClientFactory.Create(
                RequestOption.EnableKeepAlive,
                RequestOption.TimeoutIs40Sec,
                RequestOption.EnableRetry,
                RequestOption.DisableAutoRedirect,
                cookieContainer);

            // The identity provider is resolved on every attempt and passed both to the
            // authenticator and to the parser.
            IdentityProviderType identityProviderType = await _identityProviderSelector.GetIdentityProvider();

            // Exceptions from the selector or the authenticator are not caught in this method and
            // reach the caller as exceptions, not as an error result.
            IGetResponse response = await authenticator.Authenticate(networkCredential, httpClient, identityProviderType, cancellationToken);

            // A cancellation that arrives after the response is received still throws, and parsing
            // is skipped.
            cancellationToken.ThrowIfCancellationRequested();

            ISession session;

            // log this and create session
            try
            {
                // The login type and provider from this attempt are passed through so the parser
                // can read the response for that combination.
                session = await _webSsoResponseParser.ParseBasicAuthenticationResponse(response, loginType, identityProviderType);
                Log.Debug("Successfully parsed authentication response and created session.");
            }
            catch (LoginException loginException)
            {
                // Only LoginException is turned into a result; any other parser exception
                // propagates to the caller.
                Log.Warn($"Login failed with error: {loginException.ErrorType}", loginException);
                // An error result leaves Session null, so callers can tell failure from success by
                // which property is set.
                return new LoginAttemptResult {ErrorType = loginException.ErrorType};
            }
                
            return new LoginAttemptResult {Session = session};
        }
    }
}
