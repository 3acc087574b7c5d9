/*
 * Builds a new LoggingHandler around each given inner handler, and all of these handlers share the
 * one cookie cache that the factory was constructed with.
 */
using System.Net.Http;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class LoggingHandlerFactory : ILoggingHandlerFactory
    {
        private readonly ICookieCache _cookieCache;

        public LoggingHandlerFactory(ICookieCache cookieCache)
        {
            Argument.RequireNotNull(cookieCache, "cookieCache");
            
            _cookieCache = cookieCache;
        }

        public HttpMessageHandler Create(HttpMessageHandler innerHandler)
        {
            return new LoggingHandler(innerHandler, _cookieCache);
        }
    }
}
