/*
 * Maps the Java section; when jre is absent, JavaVersion returns a new empty JavaVersionDto on
 * every read.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal class AppJavaDto : IAppJavaDto
    {
        public IJavaVersionDto JavaVersion => JavaVersionImpl ?? new JavaVersionDto();

        [JsonProperty(PropertyName = "jre")]
        internal JavaVersionDto JavaVersionImpl { get; set; }
    }
}
