/*
 * Answers whether a named permission is set within a domain.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Entitlements
{
    public interface IEntitlementsService
    {
        Task<bool> IsPermissionSetSafe(string domainName, string permissionName);
    }
}
