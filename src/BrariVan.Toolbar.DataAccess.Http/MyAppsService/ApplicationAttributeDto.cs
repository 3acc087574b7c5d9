/*
 * Maps one application attribute with its id, type, value, order, key and predictor. Type hands
 * out the deserialized TypeImpl directly, with no fallback, so it is null when the JSON has no
 * type.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal sealed class ApplicationAttributeDto : IApplicationAttributeDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        public IApplicationAttributeTypeDto Type => TypeImpl;

        [JsonProperty("type")]
        public ApplicationAttributeTypeDto TypeImpl { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("predictor")]
        public double Predictor { get; set; }
    }
}
