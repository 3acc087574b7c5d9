/*
 * Digipass direct login: the user name and password from the credential go to the service's
 * Digipass call, and the assertion string from the reply is returned. Only the user name is
 * written to the log; the password is masked.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal class DigipassDirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<DigipassDirectAuthenticator>();

        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            Log.InfoFormat("Sending request: AuthenticateDigipass('{0}', ***, null)", credential.UserName);

            var response = webSsoSamlService.AuthenticateVascoDigipass(credential.UserName, credential.Password);

            return response.Assertion;
        }
    }
}
