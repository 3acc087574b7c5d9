using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    /// <summary>
    /// Completes a session's SAML data.
    /// </summary>
    public interface ISamlComplementer
    {
        Task<ISession> Complement(ISession session, CancellationToken cancellationToken);
    }
}
