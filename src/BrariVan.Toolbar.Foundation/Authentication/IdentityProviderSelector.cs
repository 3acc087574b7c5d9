/*
 * Lists the identity provider kinds and declares an asynchronous selector that returns one of
 * them.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Authentication
{
    public enum IdentityProviderType
    {
        WebSSO,
        CIDP,
        RSA
    }

    public interface IIdentityProviderSelector
    {
        Task<IdentityProviderType> GetIdentityProvider();
    }
}
