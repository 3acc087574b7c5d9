/*
 * Maps the plexus section of an application record. PlexusIds copies the deserialized list into a
 * new array on each read and gives an empty array when plexusIds is absent.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal sealed class AppInteropDto : IAppInteropDto
    {
        [JsonProperty(PropertyName = "enabled")]
        public bool PlexusInteropEnabled { get; set; }

        public string[] PlexusIds => this.PlexusIdsImpl?.ToArray() ?? new string[0];

        [JsonProperty(PropertyName = "plexusIds")]
        internal IList<string> PlexusIdsImpl { get; set; }
    }
}
