/*
 * Completes a SecurId next-token step. The next token code and a SecurIdState string, both fixed
 * at construction, are sent with the credential's user name to AuthenticateSecurId, and the
 * assertion string is returned. It differs from the new-PIN authenticator only in what the second
 * argument holds.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Security;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal class NextTokenDirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<NextTokenDirectAuthenticator>();

        private readonly SecureString _nextToken;
        private readonly string _securIdState;

        public NextTokenDirectAuthenticator(SecureString nextToken, string securIdState)
        {
            _nextToken = nextToken;
            _securIdState = securIdState;
        }

        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            var username = credential.UserName;
            // The token is converted to plain text at the moment of the call; the log masks it and
            // shows only the user name and state.
            var nextToken = _nextToken.ToPlainString();
            Log.InfoFormat("Sending request: AuthenticateSecurId('{0}', ***, {1})", username, _securIdState);
            var response = webSsoSamlService.AuthenticateSecurId(username, nextToken, _securIdState);
            return response.Assertion;
        }
    }
}
