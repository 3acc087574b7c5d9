/*
 * Signs in a linked secondary account using the main session's full SAML. The SAML XML is posted
 * to a secondary-account endpoint chosen by the current identity provider and retried on status
 * 550. The returned SAML is parsed into a new session that takes the main session's identity
 * provider and last login time. In MainLogin scope the new session only gets WebSSO cookies
 * appended. In SideLogin scope, the default, it goes to the SAML complementer, whose returned
 * session replaces it.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Security;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal sealed class LinkedAccountAuthenticator : ILinkedAccountAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<LinkedAccountAuthenticator>();

        private const string WebSsoUrlFormat = "tbws/api/login/secondary-account/{0}";
        private const string CidpUrlFormat = "tbws/api/cidp-login/secondary-account/{0}";

        private readonly ISamlAssertionParser _samlParser;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IWebSsoCookieAppender _webSsoCookieAppender;
        private readonly IIdentityProviderSelector _identityProviderSelector;
        private readonly ISamlComplementer _samlComplementer;

        public LinkedAccountAuthenticator(ISamlAssertionParser samlParser,
            IHttpClientFactory httpClientFactory,
            IWebSsoCookieAppender webSsoCookieAppender,
            IIdentityProviderSelector identityProviderSelector,
            ISamlComplementer samlComplementer)
        {
            _samlParser = samlParser;
            _httpClientFactory = httpClientFactory;
            _webSsoCookieAppender = webSsoCookieAppender;
            _identityProviderSelector = identityProviderSelector;
            _samlComplementer = samlComplementer;
        }

        public async Task<ISession> Authenticate(string secondaryLogin, ISession mainSession, System.Threading.CancellationToken cancellationToken, LoginScope scope = LoginScope.SideLogin)
        {
            Log.Info($"Performing linked login authentication for: {secondaryLogin} in {scope}");

            // A new cookie container keeps this login's cookies apart from those of other clients.
            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs40Sec, RequestOption.EnableRetry, overrideCookieContainer: CookieExtensions.CreateContainer());
            
            var baseUrlFormat = await _identityProviderSelector.GetIdentityProvider() == IdentityProviderType.CIDP ? CidpUrlFormat : WebSsoUrlFormat;
          
            // The login is URL-encoded into the path, e.g. user@corp with CIDP gives
            // tbws/api/cidp-login/secondary-account/user%40corp.
            var url = new Uri(string.Format(baseUrlFormat, System.Web.HttpUtility.UrlEncode(secondaryLogin)), UriKind.Relative);
            var mainLoginSaml = mainSession.FullSamlAssertion.ToPlainString();

            // Only status 550 triggers a retry: up to 3 retries after the first try, waiting 1, 3
            // and then 5 seconds, so at most 4 posts. Other statuses return at once, and
            // exceptions are not handled by this policy.
            var secondarySaml = await Policy
                .HandleResult<IPostResponse>(x => x.StatusCode == (HttpStatusCode)550)
                .WaitAndRetryAsync(3, retryNumber => TimeSpan.FromSeconds(1 + 2 * (retryNumber - 1))) // 1, 3 or 5 seconds delay time
                .ExecuteAsync(async () =>
                {
                    var secondaryLoginResponse = await httpClient.PostXmlAsync(url, mainLoginSaml, cancellationToken);
                    if (!secondaryLoginResponse.IsSuccessStatusCode)
                    {
                        Log.Warn($"Unsuccessful linked secondary login: status code {secondaryLoginResponse.StatusCode}");
                    }

                    return secondaryLoginResponse;
                });

            // The last response, successful or left over after retries ran out, is checked here
            // before its body is read as SAML.
            secondarySaml.EnsureSuccessStatusCode();

            var rawSaml = await secondarySaml.ReadContentAsStringAsync();
            // Login ID, original XML and validity end of the new session come from this parsed
            // SAML rather than from the main session.
            var parsedSaml = _samlParser.Parse(rawSaml);

            // MainLogin keeps the main login type; SideLogin marks the session as a linked
            // login.
            ISession session = Session.CreateNew(mainSession.IdentityProvider, parsedSaml.OriginalSamlXml, parsedSaml.LoginId, (scope == LoginScope.MainLogin) ? mainSession.LoginType : LoginType.LinkedSecondaryLogin, false, false, false,
                Foundation.MISService.WebSsoConnectionType.Undefined, parsedSaml.ValidUntil,
                mainSession.LastLoginTimeUtc);

            if (scope == LoginScope.MainLogin)
            {
                Log.Info($"Secondary session created. Not complementary SAML at this point - it will be done by a subsequent startup step.");
                // In MainLogin scope only the WebSSO cookies are set; complementing is left to a
                // later startup step.
                _webSsoCookieAppender.AppendToDefaultUrls(session.SamlAssertion.ToPlainString());
            }
            else
            {
                Log.Info($"Secondary session created. Getting complementary SAML.");
                // Complement returns a session object that is assigned back, and the debug log
                // then reads both SAML lengths from it.
                session = await _samlComplementer.Complement(session, cancellationToken);
                Log.Debug($"Complementary SAML received. WebSSO SAML length: {session.WebSsoSamlAssertion.Length}, CIDP SAML length: {session.CidpSamlAssertion.Length}.");
            }

            return session;
        }
    }
}
