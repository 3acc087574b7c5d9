/*
 * Sends the first request of a transparent login: a single GET to a relative path picked by
 * identity provider, resolved against the client's base address, with the caller's cancellation
 * token. The credentials are not read; the raw response is returned for the caller to check and
 * parse.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    public class TransparentAuthenticator : AuthenticatorBase
    {
        public override async Task<IGetResponse> Authenticate(
            NetworkCredential credentials,
            IHttpClientFacade httpClient,
            IdentityProviderType identityProvider,
            System.Threading.CancellationToken cancellationToken)
        {
            // Only WebSSO asks for a CT session; every other identity provider goes to
            // the Kerberos path.
            var location = identityProvider == IdentityProviderType.WebSSO 
                ? "/appmarket/auth_res/getCTSession" 
                : "/appmarket/kerberos";

            return await httpClient.GetAsync(new Uri(location, UriKind.Relative), cancellationToken);
        }
    }
}
