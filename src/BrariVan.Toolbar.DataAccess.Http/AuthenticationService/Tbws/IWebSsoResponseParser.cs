/*
 * Turns a raw web SSO GET response into an ISession asynchronously.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    public interface IWebSsoResponseParser
    {
        /// <summary>
        /// Basic logins also pass the identity provider that served the response.
        /// </summary>
        Task<ISession> ParseBasicAuthenticationResponse(IGetResponse httpResponseMessage, LoginType loginType, IdentityProviderType identityProvider);
        /// <summary>
        /// CT token logins pass the token that produced the response.
        /// </summary>
        Task<ISession> ParseCtTokenAuthenticationResponse(IGetResponse httpResponseMessage, string ctToken, LoginType loginType);
    }
}
