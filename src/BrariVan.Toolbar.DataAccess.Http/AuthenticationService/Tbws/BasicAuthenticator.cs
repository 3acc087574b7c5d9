/*
 * Sends the user's credentials as a JSON login request to the identity provider's basic endpoint
 * and returns the raw response for the caller to parse.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    public class BasicAuthenticator : AuthenticatorBase
    {
        public override async Task<IGetResponse> Authenticate(NetworkCredential credentials, IHttpClientFacade httpClient, IdentityProviderType identityProvider, CancellationToken cancellationToken)
        {
            var basicAuthenticationRequest = 
                new BasicAuthenticationRequest(credentials.UserName, credentials.Password);

            // Example: for CIDP the request goes to "tbws/api/cidp-login/basic", and for WebSSO to
            // "tbws/api/login/basic"; an unknown provider throws from GetBaseUri before anything
            // is sent.
            return await httpClient.PostAsJsonSecurely(new Uri(GetBaseUri(identityProvider) + "/basic", UriKind.Relative),
                    basicAuthenticationRequest, cancellationToken);
        }
    }
}
