/*
 * Sets a System.Net.Cookie in WinInet's store by building a URL and a Set-Cookie style string from
 * the cookie's properties. A failure is raised as a Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// Writes a cookie into the embedded browser's (WinInet's) cookie store.
    /// </summary>
    public static class CookieHelper
    {
        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int InternetSetCookieEx(string url, string cookieName, string cookieData, int flags, IntPtr reserved);

        public static void SetCookieToIE(Cookie cookie)
        {
            // The URL uses the domain without its leading dot, plus the cookie's path, and the
            // scheme follows Secure.
            var url = (cookie.Secure ? "https://" : "http://") + cookie.Domain.TrimStart('.') + cookie.Path;
            var data = cookie.Value;
            if (!string.IsNullOrEmpty(cookie.Domain))
            {
                data += "; domain=" + cookie.Domain;
            }
            if (cookie.Expires != DateTime.MinValue)
            {
                // The "R" format gives the RFC 1123 date. DateTime.MinValue means no expiry, which
                // leaves a session cookie.
                data += "; expires=" + cookie.Expires.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture);
            }
            if (cookie.Secure)
            {
                data += "; secure";
            }
            if (cookie.HttpOnly)
            {
                data += "; httponly";
            }

            // A zero return means failure; SetLastError=true makes GetLastWin32Error report the
            // cause.
            if (InternetSetCookieEx(url, cookie.Name, data, cookie.HttpOnly ? WinApis.InternetCookieHttpOnly : 0, IntPtr.Zero) == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
