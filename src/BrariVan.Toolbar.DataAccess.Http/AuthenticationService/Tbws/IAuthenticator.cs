/*
 * Contract for sending credentials through a supplied HTTP client to a chosen identity provider,
 * returning the raw GET response and accepting optional cancellation.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    public interface IAuthenticator
    {
        Task<IGetResponse> Authenticate(NetworkCredential credentials, IHttpClientFacade httpClient, IdentityProviderType identityProvider, CancellationToken cancellationToken = default(CancellationToken));
    }
}
