/*
 * Manages the "websso-session" cookie, which carries a URL-encoded SAML assertion to the toolbar
 * server and the autopush analytic server. AppendToDefaultUrls creates the cookie for both base
 * URIs, in either a supplied container or the shared cookie cache. AppendToUri copies the existing
 * toolbar-server cookie onto another URI and throws if it was never set. The constructor
 * subscribes ResetAuthenticationCookies to both session-invalidation events of the context, so the
 * cookies, plus "CTSESSION" on the toolbar server, are expired whenever either session is
 * invalidated.
 */
using System;
using System.Net;
using System.Web;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    internal class WebSsoCookieAppender : IWebSsoCookieAppender
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly ICookieCache _cookieCache;

        private static readonly ILog Log = LogManager.GetLogger<WebSsoCookieAppender>();

        private const string WebSsoSessionCookieName = "websso-session";

        public WebSsoCookieAppender(IToolbarContext toolbarContext, ICookieCache cookieCache)
        {
            Argument.RequireNotNull(cookieCache, nameof(cookieCache));
            Argument.RequireNotNull(toolbarContext, nameof(toolbarContext));

            _toolbarContext = toolbarContext;
            _cookieCache = cookieCache;

            // These handlers stay attached for as long as the context raises its events, which
            // keeps this instance reachable from the context.
            toolbarContext.SessionInvalidating += _ => ResetAuthenticationCookies();
            toolbarContext.BackgroundSessionInvalidating += _ => ResetAuthenticationCookies();
        }

        public void AppendToUri(Uri uri)
        {
            var toolbarBaseUri = _toolbarContext.Location.ToolbarServerUri;
            var cookieContainer = _cookieCache.CookieContainer;
            // Looks the cookie up only under the toolbar server URI, so a cookie set just for the
            // analytic server is not found here.
            var cookie = cookieContainer.GetCookies(toolbarBaseUri)[WebSsoSessionCookieName];
            if (cookie is null)
                throw new InvalidOperationException("Web SSO session cookie is not set.");

            Log.DebugFormat("Installing websso cookie to uri '{0}'", uri);
            cookieContainer.Add(uri, cookie);
        }

        public void AppendToDefaultUrls(string samlAssertion, CookieContainer cookieContainer = null)
        {
            var toolbarBaseUri = _toolbarContext.Location.ToolbarServerUri;
            AddSsoCookie(samlAssertion, toolbarBaseUri, cookieContainer);

            var autopushAnalyticBaseUri = _toolbarContext.Location.AutopushAnalyticServerUri;
            AddSsoCookie(samlAssertion, autopushAnalyticBaseUri, cookieContainer);
        }

        public void AddSsoCookie(string samlAssertion, Uri uriToAppend, CookieContainer cookieContainer)
        {
            var appUri = uriToAppend;
            Log.DebugFormat("Installing websso cookie to uri '{0}'", appUri);
            // URL-encoding keeps separators such as ';' and ',' in the assertion out of the cookie
            // value; Secure and HttpOnly are set on every cookie created here.
            var cookie = new Cookie(WebSsoSessionCookieName, HttpUtility.UrlEncode(samlAssertion))
            {
                Secure = true,
                HttpOnly = true
            };
            // A null container means the shared cache's container is used.
            cookieContainer = cookieContainer ?? _cookieCache.CookieContainer;
            
            cookieContainer.Add(appUri, cookie);
        }

        public void ResetAuthenticationCookies()
        {
            Log.InfoFormat("Resetting web sso cookies");

            var toolbarBaseUri = _toolbarContext.Location.ToolbarServerUri;
            var cookies = _cookieCache.GetCookies(toolbarBaseUri);
            
            ResetCookie(cookies, WebSsoSessionCookieName);
            // CTSESSION is expired only for the toolbar server; the analytic server gets just the
            // websso-session reset.
            ResetCookie(cookies, "CTSESSION");

            var autopushAnalyticBaseUri = _toolbarContext.Location.AutopushAnalyticServerUri;
            ResetCookie(_cookieCache.GetCookies(autopushAnalyticBaseUri), WebSsoSessionCookieName);
        }

        #region Implementation

        /// <summary>
        /// Marks a cookie expired by setting Expires to one day before the current local time; a
        /// name not present in the collection is ignored.
        /// </summary>
        private static void ResetCookie(CookieCollection cookies, string cookieName)
        {
            var cookie = cookies[cookieName];
            if(cookie!=null)
                cookie.Expires = DateTime.Now.Subtract(TimeSpan.FromDays(1));
        }

        #endregion
    }
}
