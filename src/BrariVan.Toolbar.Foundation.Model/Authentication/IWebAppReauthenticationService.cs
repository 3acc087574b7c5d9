using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    /// <summary>
    /// Provides methods that assist with reauthentication related tasks of web applications.
    /// </summary>
    public interface IWebAppReauthenticationService
    {
        /// <summary>
        /// Given single SAML CIDP string issued for the user, re-authenticate all authenticated web applications with the new SAML CIDP string.
        /// </summary>
        /// <param name="saml">SAML CIDP string.</param>
        Task ReauthenticateWebAppsWithNewSaml(string saml);

        /// <summary>
        /// Asynchronously gets the authenticated URI for <paramref name="uri"/> for the application identified by <paramref name="key"/>.
        /// IWA fallback is attempted if the application is not cached, the cache is outdated, or the application has haven't been authenticated in a while.
        /// </summary>
        /// <param name="uri">The URI of the web application.</param>
        /// <param name="key">The application key.</param>
        /// <param name="sessionTimeout">Optional parameter that represents the TTL of new IWA fallback sessions created by this method.</param>
        /// <returns>The authenticated URI.</returns>
        Task<string> GetAuthenticatedUri(string uri, string key, TimeSpan? sessionTimeout);
    }
}
