/*
 * Authenticates a secondary login on top of an existing main session. scope defaults to SideLogin
 * when it is not given.
 */
using BrariVan.Toolbar.Foundation;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface ILinkedAccountAuthenticator
    {
        Task<ISession> Authenticate( string secondaryLogin, ISession mainSession, CancellationToken cancellationToken, LoginScope scope = LoginScope.SideLogin );
    }
}
