/*
 * Posts the next tokencode of a SecurID exchange. The code held in a SecureString is converted to
 * plain text on each call. It is sent as JSON with the user name and the state string given at
 * construction, to the /securid path under the identity provider's base.
 */
using System;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal sealed class NextTokenAuthenticator : AuthenticatorBase
    {
        private readonly SecureString _nextToken;
        private readonly string _secureIdstate;

        public NextTokenAuthenticator(SecureString nextToken, string secureIdstate)
        {
            _nextToken = nextToken;
            _secureIdstate = secureIdstate;
        }

        public override async Task<IGetResponse> Authenticate(NetworkCredential credentials,
            IHttpClientFacade httpClient,
            IdentityProviderType identityProvider,
            CancellationToken cancellationToken)
        {
            var newPin = _nextToken.ToPlainString();
            // The request shape and endpoint match NewPinAuthenticator; only the source of the
            // password field differs.
            var authenticationRequest = new SecurIdAuthenticationRequest(credentials.UserName, newPin, _secureIdstate);
            return await httpClient.PostAsJsonSecurely(new Uri(GetBaseUri(identityProvider) + "/securid", UriKind.Relative), authenticationRequest, cancellationToken);
        }
    }
}
