using BrariVan.Toolbar.DataAccess.AuthenticationService;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Describes a component capable of saving SAML tokens and using cookies from those tokens. 
    /// </summary>
    public interface ISamlRepositoryCache
    {
        /// <summary>
        /// Saves a Saml token.
        /// </summary>
        /// <param name="token">The token.</param>
        bool Add(SamlAssertionToken token);

        /// <summary>
        /// Gets all saml tokens.
        /// </summary>
        SamlAssertionToken[] GetAllSamlTokens();
    }
}
