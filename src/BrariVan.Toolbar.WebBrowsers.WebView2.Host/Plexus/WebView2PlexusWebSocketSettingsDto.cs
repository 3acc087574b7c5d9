/*
 * Holds the plain and secure web-socket ports, serialized as "port" and "wssPort". A missing
 * secure port stays null.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus
{
    internal sealed class WebView2PlexusWebSocketSettingsDto
    {
        [JsonProperty("port")]
        public int Port { get; }

        [JsonProperty("wssPort")]
        public int? WssPort { get; }

        public WebView2PlexusWebSocketSettingsDto(int port, int? wssPort)
        {
            Port = port;
            WssPort = wssPort;
        }
    }
}
