/*
 * Plugin metadata with an id, a type and a free-form "data" payload.
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    public class PluginMetadataDto : IPluginMetadataDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// "data" is kept as a JToken so any JSON shape is accepted; Data returns its
        /// JToken.ToString text, or null when absent.
        /// </summary>
        public string Data => DataImpl?.ToString();

        [JsonProperty("data")]
        public JToken DataImpl { get; set; }
    }
}
