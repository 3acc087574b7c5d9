/*
 * Maps the jre section as a version string and a path, both null when absent.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal class JavaVersionDto : IJavaVersionDto
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }
    }
}
