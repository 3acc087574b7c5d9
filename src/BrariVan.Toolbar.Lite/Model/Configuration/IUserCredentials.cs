/*
 * Exposes a user name and an optional identity provider for a login.
 */
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
    public interface IUserCredentials
    {
        string UserName { get; }
        IdentityProviderType? IdentityProvider { get; }
    }
}
