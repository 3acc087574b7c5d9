/*
 * Base for connectivity addresses and groups, holding the title, script, description and numeric
 * id they share; a null description is left out of written JSON.
 */
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics
{
    internal abstract class ConnectivityItemDto : IConnectivityItemDto
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "script")]
        public string Script { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// Reads as 0 when "id" is absent.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
    }
}
