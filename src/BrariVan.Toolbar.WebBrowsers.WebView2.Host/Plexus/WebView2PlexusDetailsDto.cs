/*
 * Shapes the Plexus details JSON. The web-socket settings go under "ws", and "appInstanceId" is
 * left out entirely when null instead of being written as null.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus
{
    internal sealed class WebView2PlexusDetailsDto
    {
        public WebView2PlexusDetailsDto(WebView2PlexusWebSocketSettingsDto webSocketSettings, string appInstanceId)
        {
            WebSocketSettings = webSocketSettings;
            AppInstanceId = appInstanceId;
        }

        [JsonProperty("ws")]
        public WebView2PlexusWebSocketSettingsDto WebSocketSettings { get; }

        [JsonProperty("appInstanceId", NullValueHandling = NullValueHandling.Ignore)]
        public string AppInstanceId { get; }
    }
}
