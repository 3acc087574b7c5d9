using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Defines an authentication strategy.<br/>
    /// An implementation is supposed to handle the "next steps" for a certain login type.
    /// </summary>
    internal interface IAuthenticationStrategy
    {
        /// <summary>
        /// Authenticates the user using the given <see cref="LoginType"/>.
        /// </summary>
        /// <param name="loginType">The type of login to use.</param>
        Task<ISession> Authenticate(LoginType loginType);
    }
}
