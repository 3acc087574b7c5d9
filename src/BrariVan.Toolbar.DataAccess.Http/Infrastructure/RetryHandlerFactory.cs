/*
 * Creates a new RetryHandler around the given inner handler using the supplied retry settings.
 */
using System.Net.Http;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class RetryHandlerFactory : IRetryHandlerFactory
    {
        public HttpMessageHandler Create(HttpMessageHandler innerHandler, Foundation.Infrastructure.RetrySettings retrySettings)
        {
            return new RetryHandler(innerHandler, retrySettings);
        }
    }
}
