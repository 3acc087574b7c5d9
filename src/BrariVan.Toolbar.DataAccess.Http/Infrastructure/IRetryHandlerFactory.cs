/*
 * Wraps an inner HttpMessageHandler in one that retries according to the given RetrySettings.
 */
using System.Net.Http;
using BrariVan.Toolbar.Foundation.Infrastructure;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface IRetryHandlerFactory
    {
        HttpMessageHandler Create(HttpMessageHandler innerHandler, RetrySettings retrySettings);
    }
}
