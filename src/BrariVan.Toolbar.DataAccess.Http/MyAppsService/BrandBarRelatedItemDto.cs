/*
 * Maps one applicationKey field into a plain class that implements no interface.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using Newtonsoft.Json;

    internal class BrandBarRelatedItemDto
    {
        [JsonProperty(PropertyName = "applicationKey")]
        public string ApplicationKey { get; set; }
    }
}
