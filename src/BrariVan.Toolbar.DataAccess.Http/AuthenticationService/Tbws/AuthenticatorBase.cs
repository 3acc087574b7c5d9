/*
 * Base for authenticators that send a login request through a supplied HTTP client. Subclasses
 * implement Authenticate and build their endpoint from GetBaseUri, which maps WebSSO and CIDP to
 * relative API paths and throws ArgumentOutOfRangeException for any other provider value.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    public abstract class AuthenticatorBase : IAuthenticator
    {
        public abstract Task<IGetResponse> Authenticate(NetworkCredential credentials, IHttpClientFacade httpClient, IdentityProviderType identityProvider, CancellationToken cancellationToken);

        /// <summary>
        /// The returned paths have no trailing slash, so callers append a segment starting with
        /// '/', as BasicAuthenticator does with "/basic".
        /// </summary>
        protected static string GetBaseUri(IdentityProviderType identityProvider)
        {
            switch (identityProvider)
            {
                case IdentityProviderType.WebSSO:
                    return "tbws/api/login";
                case IdentityProviderType.CIDP:
                    return "tbws/api/cidp-login";
                default:
                    throw new ArgumentOutOfRangeException(nameof(identityProvider), identityProvider, null);
            }
        }
    }
}
