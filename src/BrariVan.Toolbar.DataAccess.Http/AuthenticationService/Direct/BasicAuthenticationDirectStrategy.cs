/*
 * Performs a direct WebSSO login. An injected IDirectAuthenticator sends the credentials, or its
 * own stored token or PIN, to the SAML service and returns the raw assertion string. That string
 * is parsed for the user id, validity and password expiry, and the results are packed into a new
 * session. The authenticator's synchronous call is handed to TaskHelper.ScheduleOnThreadPool and
 * awaited. Which service method is used depends only on the authenticator instance passed in; this
 * class is the same for every variant.
 */
using System.Net;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal class BasicAuthenticationDirectStrategy : IAuthenticationStrategy
    {
        private static readonly ILog Log = LogManager.GetLogger<BasicAuthenticationDirectStrategy>();

        private readonly NetworkCredential _credentials;
        private readonly IWebSsoSamlService _webSsoSamlService;
        private readonly ISamlAssertionParser _samlParser;
        private readonly IDirectAuthenticator _authenticator;

        public BasicAuthenticationDirectStrategy(NetworkCredential credentials, IWebSsoSamlService webSsoSamlService,
            ISamlAssertionParser samlParser, IDirectAuthenticator authenticator)
        {
            _credentials = credentials;
            _webSsoSamlService = webSsoSamlService;
            _samlParser = samlParser;
            _authenticator = authenticator;
        }

        public async Task<ISession> Authenticate(LoginType loginType)
        {
            Log.InfoFormat("Performing direct WebSSO-saml service authentication");

            Log.InfoFormat("Sending request");
            var samlUntokenized = await TaskHelper.ScheduleOnThreadPool(
                () => _authenticator.Authenticate(_credentials, _webSsoSamlService));

            Log.InfoFormat("Saml received");

            var saml = _samlParser.Parse(samlUntokenized);

            var userId = saml.LoginId;
            // An EssoLogin session gets no last-login time; every other login type takes it from
            // the SAML.
            var lastLogin = loginType == LoginType.EssoLogin ? null : saml.LastLoginTime;
            var passwordExpires = saml.PasswordExpiryDate;

            // The raw assertion string, not the parsed object, is stored as a secure string. The
            // flags below are fixed for direct logins, and no full SAML is attached, only the
            // secondary logins from this assertion.
            return Session.CreateNew(
                IdentityProviderType.WebSSO,
                saml: samlUntokenized.ToSecureString(),
                username: userId,
                loginType: loginType,
                isRbasUser: false,
                isDigipassMigration: false,
                hasSecurityQuestions: true,
                webSsoConnectionType: WebSsoConnectionType.Direct,
                sessionExpiryDate: saml.ValidUntil,
                lastLoginTimeUtc: lastLogin,
                passwordExpiryDate: passwordExpires,
                fullSaml: null,
                linkedSecondaryLogins: saml.SecondaryLogins);
        }
    }
}
