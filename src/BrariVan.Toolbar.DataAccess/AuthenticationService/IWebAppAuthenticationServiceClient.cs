/*
 * Produces authenticated launch URIs for web apps; every call can be cancelled.
 */
using System;
using System.Security;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface IWebAppAuthenticationServiceClient
    {
        /// <summary>
        /// appSessionTimeout is nullable, so a call may leave it out.
        /// </summary>
        Task<string> GetAuthenticatedUriAsync(string appUri, string appKey, TimeSpan? appSessionTimeout, bool useCidp, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Uses a SAML assertion the caller already holds, instead of a session timeout.
        /// </summary>
        Task<string> GetAuthenticatedUriBySaml( string appUri, string appKey, SecureString samlAssertion, bool useCidp, System.Threading.CancellationToken cancellationToken );

        Task<string> GetExclusiveLaunchUri(string appUri, string appKey, TimeSpan? appSessionTimeout, bool useCidp, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the other three methods, this one takes no useCidp flag.
        /// </summary>
        Task<string> GetShortAuthenticatedUri(string appUri, string appKey, TimeSpan? appSessionTimeout, System.Threading.CancellationToken cancellationToken);
    }
}
