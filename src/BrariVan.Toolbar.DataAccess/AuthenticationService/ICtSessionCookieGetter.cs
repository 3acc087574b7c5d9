/*
 * Returns a Ct session cookie string, either with no input or from a cancellable exchange of a
 * SAML assertion.
 */
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface ICtSessionCookieGetter
    {
        Task<string> GetCtSessionCookie();

        Task<string> GetCtSessionCookie( SecureString samlAssertion, CancellationToken cancellationToken);
    }
}
