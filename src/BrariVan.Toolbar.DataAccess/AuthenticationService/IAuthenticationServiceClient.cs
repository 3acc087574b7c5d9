/*
 * Authentication entry points, each returning an ISession task. Every credential-based method has
 * a Fallback twin with the same parameters. The SecurId next-token and new-pin steps take a
 * secureIdState string alongside the extra SecureString.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using System.Net;
using System.Security;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface IAuthenticationServiceClient
    {
        /// <summary>
        /// loginScope says whether the session is for the main login or for a side login.
        /// </summary>
        Task<ISession> PerformBasicAuthentication( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformBasicAuthenticationFallback( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformNORTENOAuthentication( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformNORTENOAuthenticationFallback( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformDigipassAuthentication( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformDigipassAuthenticationFallback( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformSecurIdAuthentication( NetworkCredential credentials, LoginScope loginScope );

        Task<ISession> PerformSecurIdAuthenticationFallback( NetworkCredential credentials, LoginScope loginScope );

        /// <summary>
        /// Supplies the next token as a SecureString, together with the state string, to continue a
        /// SecurId exchange.
        /// </summary>
        Task<ISession> PerformSecurIdAuthenticationNextToken( NetworkCredential credentials, SecureString nextToken, string secureIdState, LoginScope loginScope );

        Task<ISession> PerformSecurIdAuthenticationNextTokenFallback( NetworkCredential credentials, SecureString nextToken, string secureIdState, LoginScope loginScope );

        Task<ISession> PerformSecurIdAuthenticationNewPin( NetworkCredential credentials, SecureString newPin, string secureIdState, LoginScope loginScope );

        Task<ISession> PerformSecurIdAuthenticationNewPinFallback( NetworkCredential credentials, SecureString newPin, string secureIdState, LoginScope loginScope );

        /// <summary>
        /// Needs no arguments, unlike the credential-based methods; the As variant below names the
        /// user explicitly.
        /// </summary>
        Task<ISession> PerformTransparentAuthentication();

        Task<ISession> PerformTransparentAuthenticationAs( string userName );

        /// <summary>
        /// Authenticates from a token string instead of a NetworkCredential, and the login type is
        /// passed in explicitly.
        /// </summary>
        Task<ISession> PerformCtSessionAuthentication( string ctToken, LoginType loginType, LoginScope loginScope );

    }
}
