namespace BrariVan.Toolbar.Foundation.Proxy
{
    /// <summary>
    /// The session's proxy settings: those the proxy configurator applied last. Until it has, the
    /// process reaches the network as the system's configuration says, so System is given.
    /// </summary>
    [ManualRegistration]
    public class ProxySettingsProvider : IProxySettingsProvider, IProxySettingsCache
    {
        private volatile ProxySettings _proxySettings = ProxySettings.System;

        public ProxySettings ProxySettings => _proxySettings;

        void IProxySettingsCache.SetProxySettings(ProxySettings proxySettings)
        {
            _proxySettings = proxySettings;
        }
    }
}
