/*
 * Wraps an inner HttpMessageHandler in a logging handler for the pipeline.
 */
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface ILoggingHandlerFactory
    {
        HttpMessageHandler Create(HttpMessageHandler innerHandler);
    }
}
