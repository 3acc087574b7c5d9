/*
 * Exchanges a web SSO SAML, held as a SecureString, for either a Cidp SAML or its URL.
 */
using System.Security;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface ISamlExchangeServiceClient
    {
        Task<string> GetCidpSamlUrl( SecureString webSsoSaml );

        Task<string> GetCidpSaml( SecureString webSsoSaml );
    }
}
