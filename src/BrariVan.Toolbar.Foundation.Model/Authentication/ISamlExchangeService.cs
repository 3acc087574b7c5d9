/*
 * Exchanges a WebSso SAML for a Cidp SAML and the reverse, with SecureString in and out and with
 * cancellation.
 */
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface ISamlExchangeService
    {
        Task<SecureString> GetCidpSaml(SecureString webSsoSaml, CancellationToken cancellationToken);
        Task<SecureString> GetWebSsoSaml(SecureString cidpSaml, CancellationToken cancellationToken);
    }
}
