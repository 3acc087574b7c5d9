/*
 * Supplies system and default IWebProxy instances, and reports whether the default is configured
 * by a PAC script.
 */
using System.Net;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

internal interface IWebProxyProvider
{
    bool IsDefaultWebProxyConfiguredByPacScript();

    IWebProxy GetSystemWebProxy();
    IWebProxy GetDefaultWebProxy();
}
