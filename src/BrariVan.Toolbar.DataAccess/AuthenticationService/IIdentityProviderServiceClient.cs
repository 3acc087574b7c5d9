/*
 * Looks up the identity provider assigned to a user name; the result is nullable.
 */
using BrariVan.Toolbar.Foundation.Authentication;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface IIdentityProviderServiceClient
    {
        Task<IdentityProviderType?> GetAssignedIdentityProvider( string lastUserName );
    }
}
