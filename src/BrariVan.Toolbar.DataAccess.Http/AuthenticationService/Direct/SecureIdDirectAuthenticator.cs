/*
 * Implements IDirectAuthenticator by passing the credential's user name and password to
 * AuthenticateSecurId and returning the response's Assertion string.
 */
using System.Net;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal class SecureIdDirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<SecureIdDirectAuthenticator>();

        /// <summary>
        /// Authenticates the specified username.
        /// </summary>
        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            string username = credential.UserName;
            string password = credential.Password;
            // The password is written as *** so it stays out of the log; only the user name is
            // logged.
            Log.InfoFormat("Sending request: AuthenticateSecurId('{0}', ***, null)", username);

            // No SecurID state is carried into this call; the state argument is always null here.
            WebSsoAuthenticationResponse samlResponse = webSsoSamlService.AuthenticateSecurId(username, password, null);

            return samlResponse.Assertion;
        }
    }
}
