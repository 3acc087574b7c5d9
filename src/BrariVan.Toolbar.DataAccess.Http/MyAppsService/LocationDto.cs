/*
 * Maps one named location with its URL, order and editable flag.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal class LocationDto : ILocationDto
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        /// <summary>
        /// The JSON position field fills Order; when it is missing, Order reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "position")]
        public int Order { get; set; }

        [JsonProperty(PropertyName = "editable")]
        public bool IsEditable { get; set; }
    }
}
