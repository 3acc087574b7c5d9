/*
 * Wraps an HttpMessageHandler in another handler concerned with updating cookies.
 */
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface ICookieUpdateHandlerFactory
    { 
        HttpMessageHandler Create(HttpMessageHandler handler);
    }
}
