/*
 * Basic direct login: forwards the credential's user name and plain password to AuthenticateBasic
 * and returns the assertion string from the reply. The log line shows the user name but masks the
 * password.
 */
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal class BasicDirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<BasicDirectAuthenticator>();

        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            Log.InfoFormat("Sending request: AuthenticateBasic('{0}', ***)", credential.UserName);

            var response = webSsoSamlService.AuthenticateBasic(credential.UserName, credential.Password);

            return response.Assertion;
        }
    }
}
