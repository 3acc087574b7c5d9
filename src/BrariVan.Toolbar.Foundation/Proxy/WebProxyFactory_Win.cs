using System;
using System.Net;
using BrariVan.Toolbar.Foundation.WinHTTP;

namespace BrariVan.Toolbar.Foundation.Proxy
{
    /// <summary>
    /// On Windows the system proxy is found through WinHTTP: auto-detection (WPAD) when the user's
    /// settings ask for it, else the user's proxy auto-config script, else the .NET system proxy.
    /// </summary>
    public class WebProxyFactory_Win : WebProxyFactory
    {
        private const string UserAgent = "BrariVan Toolbar";

        protected override IWebProxy CreateSystemProxy()
        {
            IWebProxy proxy;
            var pacFileAddress = SystemInfo.PacFileAddress();
            if (SystemInfo.AutoDetectConfiguration())
            {
                proxy = new WinHttpWebProxy(UserAgent);
            }
            else if (!string.IsNullOrEmpty(pacFileAddress))
            {
                proxy = new WinHttpWebProxy(UserAgent, new Uri(pacFileAddress));
            }
            else
            {
                return base.CreateSystemProxy();
            }

            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            return proxy;
        }
    }
}
