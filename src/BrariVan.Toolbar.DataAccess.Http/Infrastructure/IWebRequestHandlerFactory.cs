/*
 * Builds a base HttpMessageHandler using the default or a given proxy, a redirect flag and an
 * optional cookie container.
 */
using System.Net;
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface IWebRequestHandlerFactory
    {
        HttpMessageHandler CreateWithDefaultProxy(bool allowAutoRedirect, CookieContainer overrideCookieContainer = null);
        HttpMessageHandler Create(IWebProxy proxy, bool allowAutoRedirect, CookieContainer overrideCookieContainer = null);
    }
}
