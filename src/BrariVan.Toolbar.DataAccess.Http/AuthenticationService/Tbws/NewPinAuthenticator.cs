/*
 * Sends the SecurID request that sets a new PIN. The PIN held in a SecureString is turned into
 * plain text at call time. It is posted as JSON with the user name and the state string supplied
 * at construction, to the identity provider's base path plus /securid.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal sealed class NewPinAuthenticator : AuthenticatorBase
    {
        private readonly System.Security.SecureString _newPin;
        private readonly string _secureIdstate;

        public NewPinAuthenticator(System.Security.SecureString newPin, string secureIdstate)
        {
            _newPin = newPin;
            _secureIdstate = secureIdstate;
        }

        public override async Task<IGetResponse> Authenticate(NetworkCredential credentials,
            IHttpClientFacade httpClient,
            IdentityProviderType identityProvider,
            CancellationToken cancellationToken)
        {
            var newPin = _newPin.ToPlainString();
            // The new PIN fills the password field and the state field carries the constructor's
            // value unchanged.
            var authenticationRequest = new SecurIdAuthenticationRequest(credentials.UserName, newPin, _secureIdstate);
            return await httpClient.PostAsJsonSecurely(new Uri(GetBaseUri(identityProvider) + "/securid", UriKind.Relative), authenticationRequest, cancellationToken);
        }
    }
}
