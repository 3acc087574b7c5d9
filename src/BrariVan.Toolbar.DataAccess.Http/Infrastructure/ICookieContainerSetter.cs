/*
 * Sets a cookie container on a handler, keeping its concrete HttpClientHandler type.
 */
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface ICookieContainerSetter
    {
        T SetContainer<T>(T webRequestHandler) where T : HttpClientHandler;
    }
}
