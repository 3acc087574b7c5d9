/*
 * Maps the desktop shell entry point section. Each property carries JsonProperty, so
 * Newtonsoft.Json fills the private setters, and code outside the class can only read the values.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using BrariVan.Toolbar.DataAccess.MyAppsService;
    using Newtonsoft.Json;

    internal class DesktopShellEntryPointDto : IDesktopShellEntryPointDto
    {
        [JsonProperty(PropertyName = "entryPointKey")]
        public string EntryPointKey { get; private set; }

        [JsonProperty(PropertyName = "properties")]
        public string Properties { get; private set; }

        [JsonProperty(PropertyName = "bundle")]
        public string BundleAppKey { get; private set; }
    }
}
