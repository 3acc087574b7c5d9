/*
 * Maps an attribute type as an id and name pair, referenced by ApplicationAttributeDto.TypeImpl.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using Newtonsoft.Json;

    internal class ApplicationAttributeTypeDto : BrariVan.Toolbar.DataAccess.MyAppsService.IApplicationAttributeTypeDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
