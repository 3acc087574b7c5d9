/*
 * Exposes the static WebRequest proxy accessors through IWebProxyProvider, so they can be queried
 * via an interface instead of directly.
 */
using System.Net;
using BrariVan.Toolbar.Foundation.WinHTTP;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

using ProxySettings = BrariVan.Toolbar.Foundation.Proxy.ProxySettings;

internal sealed class WebProxyProvider: IWebProxyProvider
{
    public bool IsDefaultWebProxyConfiguredByPacScript()
    {
        // Counts the default proxy as PAC-configured only when it is a WinHttpWebProxy instance.
        return WebRequest.DefaultWebProxy is WinHttpWebProxy;
    }

    public IWebProxy GetSystemWebProxy()
    {
        return WebRequest.GetSystemWebProxy();
    }

    public IWebProxy GetDefaultWebProxy()
    {
        return WebRequest.DefaultWebProxy;
    }
}
