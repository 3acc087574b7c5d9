/*
 * Cookie helpers: a container factory with MaxCookieSize set to 8000, a URI rebuilt from a
 * cookie's Secure flag, domain, port and path, and a check that a cookie value uses only letters,
 * digits and the listed punctuation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace BrariVan.Toolbar.Foundation
{
    public static class CookieExtensions
    {
        private static readonly HashSet<char> CookieAllowedCharacters = new HashSet<char>("!#$%&'()*+-./:<>?@[]^_`{|}~");

        public static CookieContainer CreateContainer()
        {
            return new CookieContainer { MaxCookieSize = 8000 };
        }
        
        public static string GetUri(this Cookie cookie)
        {
            return cookie.GetHost() + cookie.Path;
        }

        private static string GetHost(this Cookie cookie)
        {
            var uri = new StringBuilder("http");
            if (cookie.Secure)
            {
                uri.Append("s");
            }

            //// this tweaking is necessary to make this format working in a cookie container
            //// see http://stackoverflow.com/questions/2050137/how-to-get-rid-of-the-port-in-a-system-net-cookie
            uri.Append("://");
            uri.Append(cookie.Domain.StartsWith(".") ? cookie.Domain.Substring(1) : cookie.Domain);
            if (!string.IsNullOrEmpty(cookie.Port))
            {
                uri.Append(":");
                uri.Append(cookie.Port);
            }

            return uri.ToString();
        }

        public static bool HasValidValue(this Cookie cookie)
        {
            // char.IsLetterOrDigit also accepts non-ASCII letters. An empty value passes, because
            // All returns true when there are no characters.
            return cookie.Value.All(c => char.IsLetterOrDigit(c) || CookieAllowedCharacters.Contains(c));
        }
    }
}
