/*
 * Resolves the proxy for a destination through the process-wide WebRequest.DefaultWebProxy and
 * logs how long the lookup took. GetProxy returns the destination itself when no proxy applies.
 */
using System;
using System.Diagnostics;
using System.Net;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.WinHTTP;

namespace BrariVan.Toolbar.Foundation.Model.Proxy;

using ProxySettings = BrariVan.Toolbar.Foundation.Proxy.ProxySettings;

internal class SystemProxyResolver : ISystemProxyResolver
{
    private static readonly ILog Log = LogManager.GetLogger<SystemProxyResolver>();

    public Uri ResolveSystemProxy(Uri destination)
    {
        var watch = Stopwatch.StartNew();
        var proxyUri = WebRequest.DefaultWebProxy.GetProxy(destination);

        // The logged host and port are the destination's, not those of the resolved proxy.
        Log.InfoFormat("Resolved system proxy in {0}ms: Host={1}, Port={2}", watch.ElapsedMilliseconds, destination.Host, destination.Port);

        return proxyUri;
    }
}
