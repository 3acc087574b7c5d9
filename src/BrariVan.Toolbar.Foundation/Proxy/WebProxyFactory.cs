using System;
using System.Net;

namespace BrariVan.Toolbar.Foundation.Proxy
{
    /// <summary>
    /// None gives a proxy that sends everything directly, System the system's proxy configuration
    /// with the user's credentials, Manual a proxy at the given address.
    /// </summary>
    public class WebProxyFactory : IWebProxyFactory
    {
        public IWebProxy Create(ProxySettings proxySettings)
        {
            switch (proxySettings.Type)
            {
                case ProxySettingsType.None:
                    return new WebProxy();
                case ProxySettingsType.System:
                    return CreateSystemProxy();
                case ProxySettingsType.Manual:
                    return new WebProxy(proxySettings.Details.Address)
                    {
                        Credentials = (ICredentials)proxySettings.Details.Credential ?? CredentialCache.DefaultNetworkCredentials
                    };
                default:
                    throw new ArgumentOutOfRangeException(nameof(proxySettings), proxySettings.Type, "Unknown proxy settings type");
            }
        }

        protected virtual IWebProxy CreateSystemProxy()
        {
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            return proxy;
        }
    }

    /// <summary>
    /// Makes the settings the process-wide default proxy of System.Net and the session's cached
    /// settings that IProxySettingsProvider gives.
    /// </summary>
    internal class ProxyConfigurator : IProxyConfigurator
    {
        private readonly IWebProxyFactory _webProxyFactory;
        private readonly IProxySettingsCache _proxySettingsCache;

        public ProxyConfigurator(IWebProxyFactory webProxyFactory, IProxySettingsCache proxySettingsCache)
        {
            _webProxyFactory = webProxyFactory;
            _proxySettingsCache = proxySettingsCache;
        }

        public void Configure(ProxySettings proxySettings)
        {
            WebRequest.DefaultWebProxy = _webProxyFactory.Create(proxySettings);
            _proxySettingsCache.SetProxySettings(proxySettings);
        }
    }
}
