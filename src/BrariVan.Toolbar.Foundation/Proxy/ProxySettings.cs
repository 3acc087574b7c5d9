using System;
using System.Net;

namespace BrariVan.Toolbar.Foundation.Proxy
{
    /// <summary>
    /// How the toolbar reaches the network: directly, through the system's proxy configuration,
    /// or through a manually given proxy.
    /// </summary>
    public class ProxySettings
    {
        public static readonly ProxySettings None = new ProxySettings(ProxySettingsType.None, null);

        public static readonly ProxySettings System = new ProxySettings(ProxySettingsType.System, null);

        public ProxySettings(ProxySettingsType type, ProxyDetails details)
        {
            Type = type;
            Details = details;
        }

        public ProxySettingsType Type { get; }

        /// <summary>
        /// The manual proxy; null for None and System.
        /// </summary>
        public ProxyDetails Details { get; }

        public override string ToString()
        {
            return $"{{Type: {Type}, Address: {Details?.Address}}}";
        }
    }

    public class ProxyDetails
    {
        public ProxyDetails(Uri address, NetworkCredential credential)
        {
            Address = address;
            Credential = credential;
        }

        public Uri Address { get; }

        /// <summary>
        /// Null when the proxy takes the user's default credentials.
        /// </summary>
        public NetworkCredential Credential { get; }
    }
}
