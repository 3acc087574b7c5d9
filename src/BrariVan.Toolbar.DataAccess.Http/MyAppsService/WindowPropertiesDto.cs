/*
 * Optional window width and height from JSON; nullable, so an absent dimension stays null rather
 * than 0.
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    internal class WindowPropertiesDto : IWindowPropertiesDto
    {
        [JsonProperty(PropertyName = "width")]
        public int? Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int? Height { get; set; }
    }
}
