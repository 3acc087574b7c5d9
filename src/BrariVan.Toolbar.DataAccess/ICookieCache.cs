/*
 * Stores and reads cookies by URI, and exposes a CookieContainer.
 */
using System;
using System.Net;

namespace BrariVan.Toolbar.DataAccess
{
    public interface ICookieCache
    {
        CookieCollection GetCookies(Uri requestUri);

        void Add(Uri uri, Cookie cookie);

        CookieContainer CookieContainer { get; }
    }
}
