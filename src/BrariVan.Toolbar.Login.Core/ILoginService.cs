/*
 * Contract that yields an ISession. Both parameters have defaults, so Login() can be called with
 * no arguments.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Login.Core
{
    public interface ILoginService
    {
        Task<ISession> Login(
            AuthenticationContext authenticationContext = null,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
