using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    /// <summary>
    /// Sends the password as a NORTENO soft token.
    /// </summary>
    internal class NORTENODirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<NORTENODirectAuthenticator>();

        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            var username = credential.UserName;
            var password = credential.Password;

            // The log text says AuthenticateBasic although the call made is
            // AuthenticateNortenoSoftToken.
            Log.InfoFormat("Sending request: AuthenticateBasic('{0}', ***)", username);

            var response = webSsoSamlService.AuthenticateNortenoSoftToken(username, password);

            return response.Assertion;
        }
    }
}
