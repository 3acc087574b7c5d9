/*
 * One name/url pair from the auth-system host list, filled by JSON deserialization.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    public class UriMap
    {
        [JsonProperty]
        public string name { get; set; }
        [JsonProperty]
        public string url { get; set; }
    }
}
