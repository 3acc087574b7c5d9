using System;
using System.Net;
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// The one cookie store every HTTP client shares: handlers made by WebRequestHandlerFactory
    /// keep their cookies in its container.
    /// </summary>
    internal class CookieCache : ICookieCache, ICookieContainerSetter
    {
        public CookieContainer CookieContainer { get; } = new CookieContainer();

        public CookieCollection GetCookies(Uri requestUri)
        {
            return CookieContainer.GetCookies(requestUri);
        }

        public void Add(Uri uri, Cookie cookie)
        {
            CookieContainer.Add(uri, cookie);
        }

        public T SetContainer<T>(T webRequestHandler) where T : HttpClientHandler
        {
            webRequestHandler.CookieContainer = CookieContainer;
            return webRequestHandler;
        }
    }
}
