/*
 * Declares a cookie cache that accepts single cookies through SetCookie and lets
 * IBrowserCookieReceiver instances be added and removed at any time.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using System.Net;

namespace BrariVan.Toolbar.WebApps.Cookies {
    internal interface IReusedCookieCache {
        void SetCookie(Cookie cookie);
        void AddCookieReceiver(IBrowserCookieReceiver cookieReceiver);
        void RemoveCookieReceiver(IBrowserCookieReceiver cookieReceiver);
    }
}
