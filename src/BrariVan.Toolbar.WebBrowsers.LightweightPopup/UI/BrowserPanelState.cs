using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    /// <summary>
    /// The saved state of a browser panel: the web app's own content state, as the layout stores it
    /// under "contentState".
    /// </summary>
    [JsonObject]
    public sealed class BrowserPanelState
    {
        public BrowserPanelState(string contentState)
        {
            ContentState = contentState;
        }

        [JsonProperty("contentState")]
        public string ContentState { get; }
    }
}
