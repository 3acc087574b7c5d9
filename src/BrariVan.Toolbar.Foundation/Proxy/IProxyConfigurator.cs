namespace BrariVan.Toolbar.Foundation.Proxy
{
    /// <summary>
    /// Applies proxy settings to the running process.
    /// </summary>
    public interface IProxyConfigurator
    {
        void Configure(ProxySettings proxySettings);
    }

    public interface IProxySettingsProvider
    {
        ProxySettings ProxySettings { get; }
    }

    /// <summary>
    /// Builds a System.Net.IWebProxy from proxy settings, for use by HTTP clients.
    /// </summary>
    public interface IWebProxyFactory
    {
        System.Net.IWebProxy Create(ProxySettings proxySettings);
    }

    /// <summary>
    /// Internal service to update cached proxy settings of the session
    /// </summary>
    internal interface IProxySettingsCache
    {
        /// <summary>
        /// Only this setter changes the cached value that IProxySettingsProvider reads.
        /// </summary>
        void SetProxySettings(ProxySettings proxySettings);
    }
}
