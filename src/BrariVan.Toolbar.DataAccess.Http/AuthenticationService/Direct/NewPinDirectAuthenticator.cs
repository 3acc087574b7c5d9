/*
 * Completes a SecurId new-PIN step. The PIN chosen by the user and a SecurIdState string, both
 * fixed at construction, are sent with the credential's user name to AuthenticateSecurId, and the
 * assertion string is returned. The state is the kind of value the response parser puts into a
 * NEW_PIN_REQUIRED redirect.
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
    internal class NewPinDirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<NewPinDirectAuthenticator>();

        private readonly SecureString _newPin;
        private readonly string _securIdState;

        public NewPinDirectAuthenticator(SecureString newPin, string securIdState)
        {
            _newPin = newPin;
            _securIdState = securIdState;
        }

        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            var username = credential.UserName;
            // The PIN is turned into plain text only here, just before sending; the credential's
            // password is not used.
            var pin = _newPin.ToPlainString();
            Log.InfoFormat("Sending request: AuthenticateSecurId('{0}', ***, {1})", username, _securIdState);
            var response = webSsoSamlService.AuthenticateSecurId(username, pin, _securIdState);
            return response.Assertion;
        }
    }
}
