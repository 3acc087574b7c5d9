using System;
using System.Net;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// This interface provides an abstraction on the functionality to append a SSO cookie to a URI
    /// </summary>
    public interface IWebSsoCookieAppender
    {
        /// <summary>
        /// Appends the system to URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        void AppendToUri(Uri uri);

        /// <summary>
        /// Adds SSO cookie with saml data to cookie collection.
        /// </summary>
        /// <param name="samlAssertion">The SAML assertion.</param>
        /// <param name="uriToAppend">The URI to append.</param>
        /// <param name="cookieContainer">The cookie container.</param>
        void AddSsoCookie(string samlAssertion, Uri uriToAppend, CookieContainer cookieContainer = null);

        /// <summary>
        /// Appends to default urls.
        /// </summary>
        /// <param name="samlAssertion">The SAML assertion.</param>
        /// <param name="cookieContainer">The cookie container.</param>
        void AppendToDefaultUrls(string samlAssertion, CookieContainer cookieContainer = null);

        /// <summary>
        /// Removes the existing SSO cookie from authentication cookies.
        /// </summary>
        void ResetAuthenticationCookies();
    }
}
