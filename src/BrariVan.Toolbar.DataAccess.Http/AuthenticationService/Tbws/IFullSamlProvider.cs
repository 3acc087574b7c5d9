/*
 * Fetches a full SAML by POST, starting from either a SecureString SAML assertion or a CT token
 * string; both calls accept an optional cancellation token.
 */
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal interface IFullSamlProvider
    {
        Task<IPostResponse> GetFullSamlBySaml(SecureString samlAssertion, CancellationToken cancellationToken = default(CancellationToken));
        Task<IPostResponse> GetFullSamlByCtToken(string ctToken, CancellationToken cancellationToken = default(CancellationToken));
    }
}
