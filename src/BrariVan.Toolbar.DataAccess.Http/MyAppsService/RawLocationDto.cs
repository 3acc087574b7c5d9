/*
 * Location record from JSON with id, name, type, URL, position, display name and linked-app key,
 * location and version.
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    public class RawLocationDto : IRawLocationDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("position")]
        public long Position { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The three linked-app fields are plain strings and stay null when the JSON omits them.
        /// </summary>
        [JsonProperty("linkedAppKey")]
        public string LinkedAppKey { get; set; }

        [JsonProperty("linkedAppLocation")]
        public string LinkedAppLocation { get; set; }

        [JsonProperty("linkedAppVersion")]
        public string LinkedAppVersion { get; set; }
    }
}
