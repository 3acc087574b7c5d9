/*
 * Builds HttpClientHandler instances with Windows default credentials, pre-authentication, gzip
 * decompression and cookies turned on. A handler takes either the proxy it is given or the system
 * default proxy. Its cookie container is either passed in by the caller or supplied by the shared
 * cookie setter.
 */
using System.Net;
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class WebRequestHandlerFactory : IWebRequestHandlerFactory
    {
        private readonly ICookieContainerSetter _cookieCache;

        public WebRequestHandlerFactory(ICookieContainerSetter cookieCache)
        {
            _cookieCache = cookieCache;
        }

        public virtual HttpMessageHandler CreateWithDefaultProxy(bool allowAutoRedirect, CookieContainer overrideCookieContainer = null)
        {
            return Create(WebRequest.DefaultWebProxy, allowAutoRedirect, overrideCookieContainer);
        }

        public virtual HttpMessageHandler Create(IWebProxy proxy, bool allowAutoRedirect, CookieContainer overrideCookieContainer = null)
        {
            // Passing a null proxy turns proxy use off entirely instead of falling back to a
            // default.
            var handler = new HttpClientHandler
            {
                UseProxy = proxy != null,
                Proxy = proxy,
                Credentials = CredentialCache.DefaultCredentials,
                AllowAutoRedirect = allowAutoRedirect,
                AutomaticDecompression = DecompressionMethods.GZip,
                PreAuthenticate = true,
                UseDefaultCredentials = true,
                UseCookies = true
            };

            // Without an override, the handler returned by the cookie setter replaces the local
            // one, so it gets the shared container. An override container skips that setter.
            if (overrideCookieContainer == null)
            {
                handler = _cookieCache.SetContainer(handler);
            }
            else
            {
                handler.CookieContainer = overrideCookieContainer;
            }

            return handler;
        }
    }
}
