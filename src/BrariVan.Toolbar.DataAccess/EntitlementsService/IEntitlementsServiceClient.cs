/*
 * Fetches entitlements for a domain, or for a named user in that domain using a supplied
 * CookieContainer; cancellation defaults to none.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.EntitlementsService
{
    public interface IEntitlementsServiceClient
    {
        Task<IEntitlementDto[]> GetEntitlements(string domainName, CancellationToken cancellationToken = default(CancellationToken));

        Task<IEntitlementDto[]> GetEntitlementsForUser(string domainName, string userName, CookieContainer cookieContainer, CancellationToken cancellationToken=default(CancellationToken));
    }
}
