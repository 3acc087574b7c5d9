/*
 * Data shape for a preference snapshot, read and written through Newtonsoft JSON field names; the
 * `Path` property is bound to the JSON field "schema", not "path".
 */
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    public class PreferenceSnapshot : IPreferenceSnapshot
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("shared")]
        public bool Shared { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("schema")]
        public string Path { get; set; }

        [JsonProperty("owner")]
        public string Owner { get; set; }
    }
}
